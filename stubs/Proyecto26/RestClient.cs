// Stand-in for Proyecto26's RestClient: Get<T> is a real HTTP GET (HttpClient, the machine's proxy
// settings apply, 10 s timeout) in the background; the JSON reply fills T's public fields. The
// promise settles on the main thread, in the player loop, from a hidden helper object's coroutine.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using RSG;
using UnityEngine;

namespace Proyecto26
{
    public static class RestClient
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static RestClientRunner runner;

        public static IPromise<T> Get<T>(string url)
        {
            Promise<T> promise = new Promise<T>();
            Task<T> request = Task.Run(async () =>
            {
                using (HttpResponseMessage response = await http.GetAsync(url))
                {
                    response.EnsureSuccessStatusCode();
                    return JsonUtility.FromJson<T>(await response.Content.ReadAsStringAsync());
                }
            });
            if (runner == null)
            {
                GameObject helper = new GameObject("RestClient");
                UnityEngine.Object.DontDestroyOnLoad(helper);
                runner = helper.AddComponent<RestClientRunner>();
            }
            runner.StartCoroutine(Settle(url, request, promise));
            return promise;
        }

        private static IEnumerator Settle<T>(string url, Task<T> request, Promise<T> promise)
        {
            while (!request.IsCompleted)
            {
                yield return null;
            }
            if (request.Status == TaskStatus.RanToCompletion)
            {
                promise.Resolve(request.Result);
            }
            else
            {
                // A timeout cancels the task instead of faulting it.
                promise.Reject(request.Exception != null ? request.Exception.InnerException : new TimeoutException("No reply from " + url));
            }
        }
    }

    internal class RestClientRunner : MonoBehaviour { }
}
