using System;

namespace SerialPortListener
{
    class ThreadClass {
        /// <summary>
        /// Shared by every thread running trmain. It starts unsignalled and nothing here resets it,
        /// so after one Set every waiting and later thread proceeds.
        /// </summary>
        static public System.Threading.ManualResetEvent mre = new System.Threading.ManualResetEvent(false);
        // Thread method that runs only if it receives a signal.
        public static void trmain()
        {
            System.Threading.Thread t = System.Threading.Thread.CurrentThread;

            Console.WriteLine("thread: waiting for an event");

            // Blocks the current thread indefinitely until a signal is received.
            // If a signal is received,
            // reports it and continues execution.
            mre.WaitOne();

            Console.WriteLine("thread: got an event");

            // This loop executes ten times for a total delay of 10 seconds (1000ms*10)
            // then the thread ends.
            for (int i = 0; i < 10; i++)
            {
                // Puts the thread to sleep for 1 second.
                System.Threading.Thread.Sleep(1000);

                // Reports it status before the next loop and upon thread execution end.
                Console.WriteLine(t.Name + ": " + i);
            }
        }
    }
}
