// Stand-in for Unity's WWW: a real HTTP GET run in the background. isDone turns true when it ends, also on
// failure (then text is "" and error says why).
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        // One client per request, so each takes the process's proxy setting of its time.
        private readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _done;
        private byte[] _bytes = new byte[0];
        private string _text = "";
        private string _error;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await _client.GetAsync(url, _cancel.Token))
                    {
                        response.EnsureSuccessStatusCode();
                        _bytes = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                        _text = Encoding.UTF8.GetString(_bytes);
                    }
                }
                catch (Exception e)
                {
                    _error = e.Message;
                }
                finally
                {
                    _done = true;
                }
            });
        }

        public bool isDone => _done;
        public string text => _done ? _text : "";
        public string error => _done ? _error : null;

        public void Dispose()
        {
            _cancel.Cancel();
            _client.Dispose();
        }
    }
}
