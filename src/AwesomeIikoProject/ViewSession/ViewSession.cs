using System;
using System.Threading;
using System.Windows.Threading;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// Сессия представлений: поток, в котором живут окна плагина.
    /// </summary>
    public static class ViewSession
    {
        private static Dispatcher dispatcher;

        /// <summary>
        /// Запускает фоновый STA-поток с диспетчером WPF.
        /// </summary>
        public static void Initialize()
        {
            // Initialize blocks until the new thread has stored its dispatcher, so a Shutdown
            // right after never finds it unset.
            using (var started = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    started.Set();
                    Dispatcher.Run();
                });
                // WPF windows need an STA thread. The apartment state must be set before Start.
                thread.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the process alive on exit.
                thread.IsBackground = true;
                thread.Start();
                started.Wait();
            }
        }

        /// <summary>
        /// Завершает поток сессии.
        /// </summary>
        public static void Shutdown()
        {
            // Before Initialize the dispatcher is null and this throws. It only posts the request
            // and does not wait for the thread to end.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Dispatcher.ExitAllFrames));
        }
    }
}
