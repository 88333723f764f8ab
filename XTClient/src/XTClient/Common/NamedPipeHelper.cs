using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace XTClient.Common
{
    /// <summary>
    /// Hands a path from a second start of the client (protocol link) to the running instance.
    /// </summary>
    public static class NamedPipeHelper
    {
        private const string PipeName = "XTDesktopOpenPath";
        private static CancellationTokenSource _cancel;

        /// <summary>
        /// Raised on a worker thread with each received path.
        /// </summary>
        public static event Action<string> PathReceived;

        public static void SendPathToServer(string path)
        {
            using (var client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
            {
                client.Connect(3000);
                using (var writer = new StreamWriter(client))
                {
                    writer.Write(path);
                }
            }
        }

        /// <summary>
        /// The first pipe is created here, so a pipe already held by another instance throws to the caller.
        /// </summary>
        public static void StartPipeServer()
        {
            var first = NewServer();
            _cancel = new CancellationTokenSource();
            var token = _cancel.Token;
            Task.Run(async () =>
            {
                for (var server = first; ; server = NewServer())
                {
                    using (server)
                    {
                        try
                        {
                            await server.WaitForConnectionAsync(token);
                            using (var reader = new StreamReader(server))
                            {
                                PathReceived?.Invoke(await reader.ReadToEndAsync());
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
            });
        }

        public static void EndPipeServer()
        {
            _cancel?.Cancel();
        }

        private static NamedPipeServerStream NewServer()
        {
            return new NamedPipeServerStream(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }
    }
}
