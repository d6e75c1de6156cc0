// Stand-in for the Firebase SDK's app and its editor extension: the game only names their namespaces
// (`using Firebase; using Firebase.Unity.Editor;`), so each holds its one class and nothing more.
namespace Firebase
{
    public sealed class FirebaseApp
    {
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
    }
}
