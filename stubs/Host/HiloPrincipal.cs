// Stand-in for the Android platform project (the start): the phone's main thread as the app sees it. What the app posts
// back to it runs on the thread pool; the async void methods started under it are counted (the app's work in flight), and
// what they throw is kept for the screen instead of ending the process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace StoreExecution.Host
{
    public sealed class HiloPrincipal : SynchronizationContext
    {
        #region Propiedades
        public static readonly HiloPrincipal Instancia = new HiloPrincipal();

        static readonly ConcurrentQueue<Exception> fallos = new ConcurrentQueue<Exception>();
        int operaciones;

        /// <summary>The async void methods of the app started and not finished yet.</summary>
        public int Operaciones => Volatile.Read(ref operaciones);
        #endregion

        #region Metodos
        /// <summary>Runs an action as the main thread would (touches, lifecycle), keeping what it throws.</summary>
        public static void Ejecutar(Action accion)
        {
            Instancia.Send(_ => accion(), null);
        }

        /// <summary>The errors the app did not catch since the last call.</summary>
        public static List<Exception> Fallos()
        {
            var lista = new List<Exception>();
            while (fallos.TryDequeue(out var fallo))
                lista.Add(fallo);
            return lista;
        }

        public override void OperationStarted() => Interlocked.Increment(ref operaciones);

        public override void OperationCompleted() => Interlocked.Decrement(ref operaciones);

        public override void Post(SendOrPostCallback d, object state)
        {
            ThreadPool.UnsafeQueueUserWorkItem(_ => Send(d, state), null);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            var anterior = Current;
            SetSynchronizationContext(this);
            try
            {
                d(state);
            }
            catch (Exception ex)
            {
                fallos.Enqueue(ex);
            }
            finally
            {
                SetSynchronizationContext(anterior);
            }
        }
        #endregion
    }
}
