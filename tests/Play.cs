using System.Linq;
using Xunit;

// The stand-in engine's simulated time and App.instance are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// テストの進め方: plays commands on the start's scene as the start does.
/// </summary>
public static class Play
{
    public static StageScene Scene(int stage, params string[] commands)
    {
        var scene = new StageScene(stage);
        Do(scene, commands);
        return scene;
    }

    /// <summary>
    /// Runs each command and returns the screen after the last one.
    /// </summary>
    public static string Do(StageScene scene, params string[] commands)
    {
        string screen = null;
        foreach (var command in commands)
        {
            screen = scene.Do(command);
        }
        return screen;
    }

    public static string[] Taps(int count, params string[] before)
    {
        return before.Concat(Enumerable.Repeat("tap", count)).ToArray();
    }
}
