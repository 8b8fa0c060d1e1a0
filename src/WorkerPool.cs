/*
 * Runs queued processors on one background thread per processor core. Call Start, Enqueue each
 * job, then Stop. Stop closes the queue, waits for every thread to drain it, and rethrows the
 * first exception any job raised; later exceptions are dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace App
{
    /// <summary>
    /// 线程池
    /// </summary>
    public class WorkerPool
    {
        private BlockingCollection<IProcessor> queue = new BlockingCollection<IProcessor>();
        private List<Thread> threads = new List<Thread>();
        private Exception failure;

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            for (int i = 0; i < Environment.ProcessorCount; i++)
            {
                // Background threads do not keep the process alive if the window closes first.
                var thread = new Thread(Work) { IsBackground = true };
                threads.Add(thread);
                thread.Start();
            }
        }

        public void Enqueue(IProcessor processor)
        {
            queue.Add(processor);
        }

        /// <summary>
        /// 等待全部完成
        /// </summary>
        public void Stop()
        {
            queue.CompleteAdding();
            threads.ForEach(thread => thread.Join());

            // The first failure is passed on once every processor has run.
            if (failure != null)
            {
                throw failure;
            }
        }

        private void Work()
        {
            foreach (var processor in queue.GetConsumingEnumerable())
            {
                try
                {
                    processor.Process();
                }
                catch (Exception e)
                {
                    // Only the first failure is stored, and a failing job does not stop its thread
                    // from taking the next one.
                    Interlocked.CompareExchange(ref failure, e, null);
                }
            }
        }
    }
}
