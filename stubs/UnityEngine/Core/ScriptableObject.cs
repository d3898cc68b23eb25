// Stand-in for Unity's ScriptableObject (Awake/OnEnable on creation) and ISerializationCallbackReceiver.
using System;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class ScriptableObject : Object
    {
        internal bool m_Awoken, m_EnableCalled;

        /// <summary>
        /// Unity also has CreateInstance taking a class-name string; this stub accepts only a Type.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = CreateRaw(type);
            Wake(so);
            return so;
        }

        internal static ScriptableObject CreateRaw(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerialFields.FillNulls(so);
            EngineLoop.Register(so);
            return so;
        }

        internal static void Wake(ScriptableObject so)
        {
            if (so.m_Awoken) return;
            so.m_Awoken = true;
            Messages.Call(so, Messages.NoArgs(so.GetType(), "Awake"));
            if (so.m_Destroyed) return;
            so.m_EnableCalled = true;
            Messages.Call(so, Messages.NoArgs(so.GetType(), "OnEnable"));
        }
    }
}
