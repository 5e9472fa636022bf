/*
 * Console self-checks for Matrix: each test builds small matrices from arrays, runs one operation
 * and prints "ok" or "failed" by comparing with expected values. test() runs five of them in order
 * and then waits for Enter. testInsRows and testSaveBin only display matrices for visual
 * inspection and are not called from test().
 */
using System;

namespace GTLib
{
    public class MatrixTest
    {
        public static void test()
        {
            testBlockmean();
            testDeleteRows();
            testClone();
            testResize();
            testInterp1();
            Console.ReadLine();
        }

        public static void testInsRows()
        {
            Matrix m = new Matrix(3, 4);
            // FillRandom uses seed 0, so m and n start from the same values; doubling m makes its
            // rows easy to tell from the inserted ones.
            m.FillRandom();
            m.MultiplyThis(2);
            m.Display();
            Matrix n = new Matrix( 2, 4);
            n.FillRandom();
            n.Display();
            // Passing RowCount as the insert position appends n below m's last row.
            m.insRows(n,m.RowCount);
            m.Display();
        }
        public static void testSaveBin()
        {
            Matrix a = new Matrix(3, 4);
            a.FillRandom();
            a.Display();
            // Writes test.bin in the current working directory, overwriting any existing file;
            // LoadBin then reads it into an empty matrix.
            a.SaveBin("test.bin");
            Matrix b = new Matrix();
            b.LoadBin("test.bin");
            b.Display();
            Console.ReadLine();
        }
        public static void testBlockmean()
        {
            double[,] A = { { 1.0, 2.0 }, { 3, 4 }, { 5, 6 }, { 7, 8 } };
            Matrix m = new Matrix();
            m.FromArray(A);
            Matrix m2 = m.blockmean(2);
            // Expected block means of rows {1,2},{3,4} and {5,6},{7,8}.
            double[,] A2 = { { 2.0, 3.0 }, { 6, 7 } };
            Matrix m3 = new Matrix();
            m3.FromArray(A2);
            if (m2.equals(m3))
                Console.WriteLine("ok -> blockmean");
            else
                Console.WriteLine("failed -> blockmean");
        }

        public static void testDeleteRows()
        {
            double[,] A = { { 1.0, 2.0 }, { 3, 4 }, { 5, 6 }, { 7, 8 } };
            Matrix m = new Matrix();
            m.FromArray(A);
            // Deletes rows 1 and 2, keeping the first and last rows.
            m.deleteRows(1, 3);
            A = new double[,] { { 1.0, 2.0 }, { 7, 8 } };
            Matrix m2 = new Matrix();
            m2.FromArray(A);
            if (m.equals(m2))
                Console.WriteLine("ok -> deleterows");
            else
                Console.WriteLine("failed -> deleterows");
        }

        public static void testClone()
        {
            double[,] A = { { 1.0, 2.0 }, { 3, 4 }, { 5, 6 }, { 7, 8 } };
            Matrix m = new Matrix();
            m.FromArray(A);
            Matrix m2 = m.Clone();
            for (int i = 0; i < m.RowCount; i++)
            {
                for (int j = 0; j < m.ColCount; j++)
                    if (m[i, j] != m2[i, j])
                    {
                        Console.WriteLine("failed -> clone");
                        return;
                    }
            }
            Console.WriteLine("ok -> clone");
        }

        public static void testResize()
        {
            double[,] A = { { 1.0, 2.0 }, { 3, 4 } };
            Matrix m = new Matrix();
            m.FromArray(A);
            // (1,1) must keep its old value 4, and the new cell (2,2) must be 0.
            m.Resize(4, 3);
            if (m.RowCount != 4 | m.ColCount != 3)
            {
                Console.WriteLine("failed -> resize");
            }
            else
                if (m[1, 1] != 4)
                {
                    Console.WriteLine("failed -> resize");
                }
                else
                    if (m[2, 2] != 0)
                    {
                        Console.WriteLine("failed -> resize");
                    }
                    else
                        Console.WriteLine("ok -> resize");
        }

        public static void testInterp1()
        {
            double[] A = { 0, 1 };
            Matrix x = new Matrix();
            x.FromVector(A);
            A = new double[] { 5, 10 };
            Matrix y = new Matrix();
            y.FromVector(A);
            A = new double[] { 0.11, 0.72 };
            Matrix xi = new Matrix();
            xi.FromVector(A);
            // Expected values are 5 + 0.11 * 5 and 5 + 0.72 * 5. equals compares exactly, so the
            // computed doubles must match these literals bit for bit.
            A = new double[] {5.55,8.6};
            Matrix yi = new Matrix();
            yi.FromVector(A);
            Matrix yi2 = Matrix.Interp1(x, y, xi);
            if (yi2.equals(yi))
                Console.WriteLine("ok -> interp1");
            else
                Console.WriteLine("failed -> interp1"); 
        }
    }
}
