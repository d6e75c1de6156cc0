// Stand-in for the Firebase SDK's app and its editor extension: the default app only carries the
// database url that FirebaseDatabase.DefaultInstance opens.
namespace Firebase
{
    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        internal string databaseUrl;
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl)
        {
            app.databaseUrl = databaseUrl;
        }
    }
}
