// Stand-in for Firebase Analytics, an analytics service that is not rebuilt: events go to the log.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            UnityEngine.Debug.Log("analytics: " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
