// Stand-in for the host application's data type: ComplexDouble.
namespace NationalInstruments
{
    public struct ComplexDouble
    {
        public ComplexDouble(double real, double imaginary)
        {
            Real = real;
            Imaginary = imaginary;
        }

        public static ComplexDouble Zero => new ComplexDouble(0, 0);

        public double Real { get; }

        public double Imaginary { get; }

        public override string ToString() => Real + (Imaginary < 0 ? " - " : " + ") + System.Math.Abs(Imaginary) + "i";
    }
}
