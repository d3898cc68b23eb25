// Stand-in for Unity's UnityEngine.Networking (the tree only imports the namespace): no network here, so a request only ever reports a connection error.
namespace UnityEngine.Networking
{
    public class UnityWebRequest : System.IDisposable
    {
        public string url;
        public string method;
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public bool isNetworkError => true;
        public string error => "Cannot connect to destination host";
        public void Dispose() { }
    }
}
