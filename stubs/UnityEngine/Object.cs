// Stand-in for Unity (UnityEngine): objects, components and SendMessage, without the engine.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        DontRequireReceiver,
    }

    public class Object
    {
        // このスタンドインはシーンを破棄しないので、何もしない
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
        }

        // Unity と同じく、コンポーネントを作って Awake を呼ぶ
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);

            MethodInfo hAwake = typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null);
            if (hAwake != null)
            {
                hAwake.Invoke(component, null);
            }
            return component;
        }
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject { get; internal set; }

        // 同じ GameObject の全コンポーネント（送り手を含む）の同名メソッドを呼ぶ
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (MonoBehaviour component in gameObject.components.ToArray())
            {
                MethodInfo hMethod = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // Only methods with exactly one parameter are called here; Unity also calls a
                // receiver that takes no parameter.
                if (hMethod != null && hMethod.GetParameters().Length == 1)
                {
                    hMethod.Invoke(component, new object[] { value });
                }
            }
        }
    }
}
