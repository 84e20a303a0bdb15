/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime.ProgressMeter, written from the add-in's caller (Audit.cs:
 * SetLimit, Start, MeterProgress, Stop, Dispose). The progress goes to standard output, as on a command line.
 */
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public class ProgressMeter : DisposableWrapper
    {
        private int limit;

        private int Position { get; set; }

        public void SetLimit(int max) => limit = max;

        public void Start(string displayString)
        {
            Position = 0;
            Console.WriteLine(displayString);
        }

        public void MeterProgress()
        {
            if (limit <= 0 || Position < limit)
            {
                Position++;
            }
        }

        public void Stop() => Console.WriteLine($"{Position}/{limit}");
    }
}
