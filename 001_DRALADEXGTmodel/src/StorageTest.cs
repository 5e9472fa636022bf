/*
 * Writes seven readings at 10-minute steps into a Storage for 2007, saves them, then asks for
 * hourly averages over 00:00–02:00 and prints the result.
 */
using System;

namespace GTLib
{
    public class StorageTest
    {
        public static void test()
        {
            Storage s = new Storage(600, "test", 2007,3600,100.0);
            s.add(new DateTime(2007, 1, 1, 0, 0, 0), 0.0);
            s.add(new DateTime(2007, 1, 1, 0, 10, 0), 1.0);
            s.add(new DateTime(2007, 1, 1, 0, 20, 0), 2.0);
            s.add(new DateTime(2007, 1, 1, 0, 30, 0), 3.0);
            s.add(new DateTime(2007, 1, 1, 0, 40, 0), 4.0);
            s.add(new DateTime(2007, 1, 1, 0, 50, 0), 5.0);
            s.add(new DateTime(2007, 1, 1, 1, 0, 0), 6.0);
            s.save();

            DateTime st = new DateTime(2007, 1, 1, 0, 43, 0);
            DateTime start = new DateTime(st.Year,st.Month,st.Day,st.Hour,0,0,0);
            // Start is 00:43 truncated to the full hour, and the range reaches past the last
            // stored reading, relying on edge filling to copy that reading forward.
            DateTime end = new DateTime(st.Year, st.Month, st.Day, st.Hour+2, 0, 0, 0);
            Matrix m = s.get(start, end, 3600);
            m.Display();

            Console.WriteLine("Finished");
            Console.ReadLine();
        }
    }
}
