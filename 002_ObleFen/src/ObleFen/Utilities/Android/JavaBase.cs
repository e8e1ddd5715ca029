/*
 * Wraps Unity's AndroidJavaClass and AndroidJavaObject calls in static helpers that read Java
 * fields and invoke Java methods. Calls aimed at the current activity go through
 * currentUnityActivity, which reads UnityPlayer's currentActivity static field again on each
 * access. Calls aimed at a static Java class open an AndroidJavaClass by its fully qualified name,
 * invoke the method inside a using block and then dispose the class. Every argument-taking
 * overload funnels into one of four core helpers, which choose between the argument and
 * no-argument forms of Call or CallStatic. Each no-argument overload passes null to reach the same
 * path.
 */
using UnityEngine;

namespace ObleFen.Utilities.Android
{
    public class JAVABase
    {
        /// <summary>
        /// getStaticAndroidJavaClass joins the package and class into
        /// com.unity3d.player.UnityPlayer, and CURRENTACTIVITY names the static field read on that
        /// class.
        /// </summary>
        static readonly string UNITYPLAYERPACKAGE = "com.unity3d.player";
        static readonly string CURRENTACTIVITY = "currentActivity";
        static readonly string UNITYPLAYERCLASS = "UnityPlayer";

        /// <summary>
        /// Reads the field afresh on every access. The UnityPlayer class handle is disposed right
        /// after the read, but the returned activity object goes to the caller, and the
        /// callCurrentJava methods do not dispose it.
        /// </summary>
        public static AndroidJavaObject currentUnityActivity
        {
            get
            {
                AndroidJavaObject theReturn = null;
                using( AndroidJavaClass cls_UnityPlayer = getStaticAndroidJavaClass( UNITYPLAYERPACKAGE, UNITYPLAYERCLASS ) )
                {
                    theReturn = getAndroidStatic< AndroidJavaObject >( cls_UnityPlayer, CURRENTACTIVITY );
                }
                return theReturn;
            }
        }

        /// <summary>
        /// Calls getApplicationContext on a freshly fetched activity and returns the Java result as
        /// an AndroidJavaObject.
        /// </summary>
        public static AndroidJavaObject searchApplicationContext()
        {
            return useAndroidMethod< AndroidJavaObject >( currentUnityActivity, "getApplicationContext" );
        }
        
        public static AndroidJavaClass getStaticAndroidJavaClass( string javaPackageName, string javaClassName )
        {
            // Example: ("com.unity3d.player", "UnityPlayer") becomes
            // "com.unity3d.player.UnityPlayer", the dotted name that AndroidJavaClass expects.
            string javaPackageClass = string.Format( "{0}.{1}", javaPackageName, javaClassName );
            return getStaticAndroidJavaClass( javaPackageClass );
        }

        public static AndroidJavaClass getStaticAndroidJavaClass( string javaPackageClass )
        {
            // Returns a new AndroidJavaClass on every call. The caller owns it and must dispose
            // it, as the callStaticJava methods do with using.
            return new AndroidJavaClass( javaPackageClass );
        }

        public static T getAndroidStatic<T>( AndroidJavaClass javaClass, string objectName )
        {
            return javaClass.GetStatic<T>( objectName );
        }

        public static void useAndroidStaticMethod( AndroidJavaClass javaClass, string methodName )
        {
            useAndroidStaticMethod( javaClass, methodName, null );
        }

        public static void useAndroidStaticMethod( AndroidJavaClass javaClass, string methodName, object[] args )
        {
            // A null or zero-length args array takes the no-argument branch, so new object[0] and
            // null invoke the same Java method signature.
            if( null != args && args.Length > 0 )
                javaClass.CallStatic( methodName, args );
            else
                javaClass.CallStatic( methodName );
        }

        public static T useAndroidStaticMethod<T>( AndroidJavaClass javaClass, string methodName )
        {
            return useAndroidStaticMethod<T>( javaClass, methodName, null );
        }

        public static T useAndroidStaticMethod<T>( AndroidJavaClass javaClass, string methodName, object[] args )
        {
            // Follows the same argument rule as the void overload; T sets the type that Unity
            // converts the Java return value into.
            if( null != args && args.Length > 0 )
                return javaClass.CallStatic<T>( methodName, args );
            else
                return javaClass.CallStatic<T>( methodName );
        }

        public static T getAndroid<T>( AndroidJavaObject javaObject, string objectName )
        {
            return javaObject.Get<T>( objectName );
        }

        public static void useAndroidMethod( AndroidJavaObject javaObject, string methodName )
        {
            useAndroidMethod( javaObject, methodName, null );
        }

        public static void useAndroidMethod( AndroidJavaObject javaObject, string methodName, object[] args )
        {
            // Instance counterpart of the static helper: null or empty args selects
            // Call(methodName) with no Java arguments.
            if( null != args && args.Length > 0 )
                javaObject.Call( methodName, args );
            else
                javaObject.Call( methodName );
        }

        public static T useAndroidMethod<T>( AndroidJavaObject javaObject, string methodName )
        {
            return useAndroidMethod<T>( javaObject, methodName, null );
        }

        public static T useAndroidMethod<T>( AndroidJavaObject javaObject, string methodName, object[] args )
        {
            if( null != args && args.Length > 0 )
                return javaObject.Call<T>( methodName, args );
            else
                return javaObject.Call<T>( methodName );
        }
        
        public static void callCurrentJavaVoidMethod(string method)
        {
            // The null literal reaches the params overload as a null array, not as an array
            // holding null, so the call goes out with no arguments.
            callCurrentJavaVoidMethod( method, null );
        }
        
        public static void callCurrentJavaVoidMethod(string method, params object[] args )
        {
            // The activity is fetched through currentUnityActivity at call time, so the call
            // targets whichever activity Unity reports at that moment.
            useAndroidMethod( currentUnityActivity, method, args );
        }
        
        public static bool callCurrentJavaBoolMethod(string method)
        {
            return callCurrentJavaBoolMethod( method, null );
        }
        
        public static bool callCurrentJavaBoolMethod(string method, params object[] args )
        {
            return useAndroidMethod<bool>( currentUnityActivity, method, args );
        }

        public static int callCurrentJavaIntMethod(string method)
        {
            return callCurrentJavaIntMethod( method, null );
        }
        
        /// <summary>
        /// Unlike the void, bool and string variants, this overload takes a plain object array, so
        /// callers must build the array themselves.
        /// </summary>
        public static int callCurrentJavaIntMethod(string method, object[] args )
        {
            return useAndroidMethod<int>( currentUnityActivity, method, args );
        }

        public static string callCurrentJavaStringMethod(string method)
        {
            return callCurrentJavaStringMethod( method, null );
        }
        
        public static string callCurrentJavaStringMethod(string method, params object[] args )
        {
            return useAndroidMethod<string>( currentUnityActivity, method, args );
        }

        public static long callCurrentJavaLongMethod(string method)
        {
            return callCurrentJavaLongMethod( method, null );
        }
        
        public static long callCurrentJavaLongMethod(string method, object[] args )
        {
            return useAndroidMethod<long>( currentUnityActivity, method, args );
        }

        public static void callStaticJavaVoidMethod(string CallerJClass, string method)
        {
            callStaticJavaVoidMethod( CallerJClass, method, null );
        }

        public static void callStaticJavaVoidMethod(string CallerJClass, string method, object[] args)
        {
            // The class handle lives only for this call; the using block disposes it even if the
            // Java call throws.
            using( AndroidJavaClass cls_caller = getStaticAndroidJavaClass( CallerJClass ) )
            {
                useAndroidStaticMethod( cls_caller, method, args );
            }
        }

        public static bool callStaticJavaBoolMethod(string CallerJClass, string method)
        {
            return callStaticJavaBoolMethod( CallerJClass, method, null );
        }

        public static bool callStaticJavaBoolMethod(string CallerJClass, string method, object[] args)
        {
            // The call's result always replaces the initial false. If the Java call throws, the
            // exception leaves the method, so false is never returned as a failure value.
            bool returnValue = false;
            using( AndroidJavaClass cls_caller = getStaticAndroidJavaClass( CallerJClass ) )
            {
                returnValue = useAndroidStaticMethod<bool>( cls_caller, method, args );
            }
            return returnValue;
        }

        public static int callStaticJavaIntMethod(string CallerJClass, string method)
        {
            return callStaticJavaIntMethod( CallerJClass, method, null );
        }

        public static int callStaticJavaIntMethod(string CallerJClass, string method, object[] args)
        {
            // As in the bool variant, the result overwrites -1, and a Java exception propagates
            // rather than returning -1.
            int returnValue = -1;
            using( AndroidJavaClass cls_caller = getStaticAndroidJavaClass( CallerJClass ) )
            {
                returnValue = useAndroidStaticMethod<int>( cls_caller, method, args );
            }
            return returnValue;
        }

        public static string callStaticJavaStringMethod(string CallerJClass, string method)
        {
            return callStaticJavaStringMethod( CallerJClass, method, null );
        }

        public static string callStaticJavaStringMethod(string CallerJClass, string method, object[] args)
        {
            // The result replaces null; a failing call throws rather than returning this initial
            // value.
            string returnValue = null;
            using( AndroidJavaClass cls_caller = getStaticAndroidJavaClass( CallerJClass ) )
            {
                returnValue = useAndroidStaticMethod<string>( cls_caller, method, args );
            }
            return returnValue;
        }

        public static long callStaticJavaLongMethod(string CallerJClass, string method)
        {
            return callStaticJavaLongMethod( CallerJClass, method, null );
        }

        public static long callStaticJavaLongMethod(string CallerJClass, string method, object[] args)
        {
            // The result replaces 0; a failing call throws rather than returning this initial
            // value.
            long returnValue = 0;
            using( AndroidJavaClass cls_caller = getStaticAndroidJavaClass( CallerJClass ) )
            {
                returnValue = useAndroidStaticMethod<long>( cls_caller, method, args );
            }
            return returnValue;
        }
    }
}
