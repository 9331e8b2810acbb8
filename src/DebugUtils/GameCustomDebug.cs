/*
 * Static debug helpers for inspecting the running scene. The CustomDebugEnabled setter stores the
 * flag, logs it with timing values, hides the black curtain and then notifies OnCustomDebugToggled
 * subscribers. The Print methods scan loaded objects for three things: Animators not set to cull
 * completely that have no CullableMonobehaviour, active 2D colliders, and components whose type
 * name contains Collider2D and that define collision or trigger methods.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Cat.LogSystem;
using System.Linq;
using Cat.CatCulling;

namespace DebugUtils
{
    public class GameCustomDebug
    {
        static readonly CatLog<GameCustomDebug> Log = new CatLog<GameCustomDebug>();

        public static System.Action<bool> OnCustomDebugToggled;

        static bool _customDebugEnabled;

        /// <summary>
        /// Logs through Log.Error, so the toggle shows at error level. It needs a live GameManager,
        /// since every assignment hides the curtain.
        /// </summary>
        public static bool CustomDebugEnabled { get { return _customDebugEnabled; } set { _customDebugEnabled = value; Log.Error("CustomDebugToggled:{0} RealTimeSinceStartup:{1} Time:{2} DeltaTime:{3}", _customDebugEnabled, Time.realtimeSinceStartup, Time.time, Time.deltaTime); Singleton<GameManager>.instance.UIManager.HideBlackCourtain(0f); if (OnCustomDebugToggled != null) OnCustomDebugToggled.Invoke(_customDebugEnabled); } }

        public static void PrintAllNotCullableAnimators()
        {
            int notCullableAnimators = 0;

            Animator[] all = GameObject.FindObjectsOfType<Animator>();

            // Animators set to CullCompletely are excluded. Each remaining one is logged, with its
            // GameObject as context, when that same object has no CullableMonobehaviour.
            IEnumerable<Animator> onlyNotCullable = all.Where(o => o.cullingMode != AnimatorCullingMode.CullCompletely);

            foreach (var item in onlyNotCullable)
            {
                CullableMonobehaviour cullable = item.gameObject.GetComponent<CullableMonobehaviour>();

                if(!cullable)
                {
                    Debug.Log("Not cullable animator:" + item.name, item.gameObject);
                    notCullableAnimators++;
                }
            }
        }

        public static void PrintAllColliders()
        {
            int numColliders = 0;

            Collider2D[] all = GameObject.FindObjectsOfType<Collider2D>();

            foreach (var item in all)
            {
                // Counts only colliders that are enabled on active objects.
                if(item.isActiveAndEnabled)
                    numColliders++;
            }
            Log.Debug("Active colliders: {0}", numColliders);
        }

        public static void PrintAllComponentsWithPhysicsImplementations()
        {
            List<System.Type> implementations = new List<System.Type>();

            Assembly[] allAsmbl = System.AppDomain.CurrentDomain.GetAssemblies();

            foreach (var item in allAsmbl)
            {
                // GetTypes throws for assemblies with types that fail to load; the ones that did load
                // are still scanned.
                System.Type[] types;
                try
                {
                    types = item.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = System.Array.FindAll(e.Types, t => t != null);
                }
                foreach (var type in types)
                {
                    if (!type.Name.Contains("Collider2D"))
                        continue;

                    // GetMethods() with no binding flags returns public methods, including
                    // inherited ones. Any name containing OnCollision or OnTrigger qualifies the
                    // type, and the break stops the scan once it is added.
                    MethodInfo[] methods = type.GetMethods();
                    foreach (var method in methods)
                    {
                        if(method.Name.Contains("OnCollision") || method.Name.Contains("OnTrigger"))
                        {
                            if(!implementations.Contains(type))
                            {
                                implementations.Add(type);
                                break;
                            }
                        }
                    }
                    
                }
            }

            int numComponents = 0;

            // FindObjectsOfType skips inactive objects. Each GameObject adds at most one per
            // matching type, since GetComponent returns a single component.
            GameObject[] all = GameObject.FindObjectsOfType<GameObject>();

            foreach (var item in all)
            {
                foreach (var implementation in implementations)
                {
                    Component c = item.GetComponent(implementation);
                    if (c != null)
                        numComponents++;
                }
            }
            Log.Debug("Components with physics implementations: {0}", numComponents);
        }
    }
}
