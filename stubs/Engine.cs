// Stands in for the Unity player's frame loop, which the host program drives: the scene's objects,
// the registered assets and scene builders, and one frame at a time as Unity runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 1 / 60f;
        public static readonly List<GameObject> Objects = new();
        public static readonly Dictionary<string, Object> Assets = new();
        /// <summary>The scene builders, by build index.</summary>
        public static readonly List<Action> Scenes = new();
        public static bool HasQuit;

        internal static int activeScene;
        internal static int? sceneToLoad;
        internal static KeyCode[] keys = { };
        internal static readonly List<Object> doomed = new();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, float due)> coroutines = new();
        private static HashSet<(BoxCollider, BoxCollider)> touching = new();
        private static float clock;

        /// <summary>Back to a fresh player: no scene, assets or builders, time running.</summary>
        public static void Reset()
        {
            Objects.Clear();
            Assets.Clear();
            Scenes.Clear();
            doomed.Clear();
            coroutines.Clear();
            touching.Clear();
            sceneToLoad = null;
            HasQuit = false;
            Time.timeScale = 1;
        }

        /// <summary>One frame, with the given keys down.</summary>
        public static void Frame(params KeyCode[] down)
        {
            if (sceneToLoad is int index)
            {
                sceneToLoad = null;
                Objects.ToList().ForEach(Kill);
                coroutines.Clear();
                touching.Clear();
                activeScene = index;
                Scenes[index]();
            }
            keys = down;
            clock += Time.deltaTime;
            // What a Start instantiates starts in the same frame.
            for (List<Component> fresh; (fresh = Live().Where(c => !c.started).ToList()).Count > 0;)
            {
                foreach (var component in fresh)
                {
                    component.started = true;
                    Run(component.EngineStart);
                }
            }
            foreach (var component in Live().Where(c => c.started))
            {
                if (component.gameObject.activeInHierarchy)
                {
                    Run(component.EngineUpdate);
                }
            }
            foreach (var coroutine in coroutines.Where(c => c.due < clock).ToList())
            {
                coroutines.Remove(coroutine);
                if (coroutine.owner)
                {
                    Run(() => Resume(coroutine.owner, coroutine.routine));
                }
            }
            Collide();
            doomed.ToList().ForEach(Kill);
            doomed.Clear();
            keys = new KeyCode[0];
        }

        /// <summary>The components of the scene's active objects.</summary>
        internal static List<Component> Live() => Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();

        /// <summary>An exception in a script is printed and the frame goes on.</summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine($"{e.GetType().Name}: {e.Message}");
            }
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((owner, routine, clock + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        private static void Kill(Object obj)
        {
            obj.destroyed = true;
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            var gameObject = (GameObject)obj;
            gameObject.components.ForEach(c => c.destroyed = true);
            Objects.Where(o => o.transform.parent == gameObject.transform).ToList().ForEach(Kill);
            Objects.Remove(gameObject);
        }

        /// <summary>
        /// A box collider with a Rigidbody on its object or above it that starts to overlap another
        /// box collider: both objects get OnCollisionEnter.
        /// </summary>
        private static void Collide()
        {
            var boxes = Object.FindObjectsOfType<BoxCollider>();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Length; i++)
            {
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    Vector3 distance = a.transform.position - b.transform.position, reach = (a.size + b.size) * 0.5f;
                    if ((Falls(a.transform) || Falls(b.transform)) && Math.Abs(distance.x) < reach.x && Math.Abs(distance.y) < reach.y && Math.Abs(distance.z) < reach.z)
                    {
                        if (now.Add((a, b)) && !touching.Contains((a, b)))
                        {
                            Run(() => a.gameObject.SendMessage("OnCollisionEnter", new Collision { transform = b.transform }));
                            Run(() => b.gameObject.SendMessage("OnCollisionEnter", new Collision { transform = a.transform }));
                        }
                    }
                }
            }
            touching = now;
        }

        private static bool Falls(Transform transform) => transform.GetComponent<Rigidbody>() != null || (transform.parent != null && Falls(transform.parent));
    }
}
