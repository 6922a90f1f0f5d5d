// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: compile only, never reachable off Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal AndroidJavaObject() { throw NotAndroid(); }

        public T GetStatic<T>(string fieldName) { throw NotAndroid(); }
        public T Call<T>(string methodName, params object[] args) { throw NotAndroid(); }
        public void Call(string methodName, params object[] args) { throw NotAndroid(); }

        internal static Exception NotAndroid() { return new NotSupportedException("Android Java bridge is not available on " + Application.platform); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Unlike Unity's, no Java class is looked up and any call throws.
        /// </summary>
        public AndroidJavaClass(string className) { }
    }
}
