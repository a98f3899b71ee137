// Stand-in for the Unity engine (UnityEngine), which can't run here: only the members that the
// game's code calls, and a frame loop that the host calls in place of the engine's own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// ゲームオブジェクト（UI だけなので transform はいつも RectTransform）
    /// </summary>
    public class GameObject
    {
        public string name;
        public readonly Transform transform;
        private readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
        }

        /// <summary>
        /// Going from inactive to active calls OnEnable on the MonoBehaviours, as in Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            if (value)
            {
                foreach (var component in components.ToArray())
                {
                    Send(component, "OnEnable");
                }
            }
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// On an active object, Awake and then OnEnable run at once, as in Unity.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeSelf)
            {
                Send(component, "Awake");
                Send(component, "OnEnable");
            }
            return component;
        }

        private static void Send(Component component, string message)
        {
            if (component is MonoBehaviour)
            {
                component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(component, null);
            }
        }
    }

    /// <summary>
    /// コンポーネント
    /// </summary>
    public class Component
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// トランスフォーム
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        private readonly List<Transform> children = new List<Transform>();

        public Transform Find(string name)
        {
            return children.Find(child => child.gameObject.name == name);
        }

        public void SetParent(Transform parent)
        {
            parent.children.Add(this);
        }
    }

    /// <summary>
    /// UI のトランスフォーム
    /// </summary>
    public class RectTransform : Transform
    {
    }

    /// <summary>
    /// スクリプト
    /// </summary>
    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine to its first yield at once; the frame loop steps it from then on.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            if (PlayerLoop.Step(stack))
            {
                PlayerLoop.coroutines.Add(stack);
            }
        }
    }

    /// <summary>
    /// 時間（フレームループが進めるシミュレーション時間）
    /// </summary>
    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 30f;
    }

    /// <summary>
    /// The frame loop that the host calls in the engine's place: each frame advances simulated
    /// time, plays the tweens and steps every running coroutine.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<Stack<IEnumerator>> coroutines = new List<Stack<IEnumerator>>();
        internal static event Action<float> tweens;

        public static void Run(float seconds)
        {
            for (var frame = 0; frame < seconds / Time.deltaTime; frame++)
            {
                Time.time += Time.deltaTime;
                tweens?.Invoke(Time.deltaTime);
                foreach (var routine in coroutines.ToArray())
                {
                    if (!Step(routine))
                    {
                        coroutines.Remove(routine);
                    }
                }
            }
        }

        /// <summary>
        /// Resumes the innermost routine; a yielded IEnumerator runs nested to its end, anything
        /// else (null) waits a frame. False once the outermost routine has ended.
        /// </summary>
        internal static bool Step(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                var routine = stack.Peek();
                if (!routine.MoveNext())
                {
                    stack.Pop();
                }
                else if (routine.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 秒待ち（シミュレーション時間で）
    /// </summary>
    public class WaitForSeconds : IEnumerator
    {
        private readonly float end;

        public WaitForSeconds(float seconds)
        {
            end = Time.time + seconds;
        }

        public object Current => null;

        public bool MoveNext()
        {
            return Time.time < end;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// ベクトル２
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }
    }

    /// <summary>
    /// ベクトル３
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    /// <summary>
    /// 色
    /// </summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    /// <summary>
    /// 色（バイト）
    /// </summary>
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    /// <summary>
    /// スプライト（絵は持たない）
    /// </summary>
    public class Sprite
    {
        public string name;
    }

    /// <summary>
    /// 音声クリップ（音は持たない）
    /// </summary>
    public class AudioClip
    {
        public string name;
    }

    /// <summary>
    /// 音源: keeps its clip and whether it plays, and makes no sound.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
