/*
 * Holds the default field values for the data request: Json.NET writes every public field, so the
 * initialisers here decide what a serialized DataPackage contains. DataPackageStox repeats the
 * same fields without Ain1 and Ain2 and adds four nullable stoxzero values.
 */
using System;

namespace Suite.Device.BriteZa.Multimeter.Driver
{
    [Serializable()]
    public class DataPackage : IPackage
    {
        public double[] Ain1;
        public double[] Ain2;
        public string data = "";
        public double[] adc1;
        public double[] adc2;
        public double[] adc3;
        public double[] adc4;
        public double[] adc5;
        public double[] temp;
        public double phi = Double.NaN;
        public double pres;
        public int[] getactivechannels = new int[] { };
        public int resetdetect;
        public string [] OPTO = new string[] { "UREA 1 3 0\r" };
        public string gettemptype = "";

    }
    public class DataPackageStox : IPackage
    {
        public string data = "";
        public double[] adc1;
        public double[] adc2;
        public double[] adc3;
        public double[] adc4;
        public double[] adc5;
        public double[] temp;
        public double phi = Double.NaN;
        public double pres;
        public int[] getactivechannels = new int[] { };
        public int resetdetect;
        public string [] OPTO = new string[] { "UREA 1 3 0\r" };
        public string gettemptype = "";

        /// <summary>
        /// Null until assigned; with Json.NET's default settings a null is written out as null
        /// rather than left out.
        /// </summary>
        public int? stoxzero1 = null;
        public int? stoxzero2 = null;
        public int? stoxzero3 = null;
        public int? stoxzero4 = null;


    }
}
