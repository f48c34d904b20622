namespace ESDWaveformVerifier.DataTypes
{
    /// <summary>
    /// y = A0 + A1·t + A2·t² + A3·t³ + A4·t⁴ + A5·t⁵, t in seconds on the measured waveform's time axis.
    /// </summary>
    public class FifthDegreePolynomial
    {
        public FifthDegreePolynomial(double a0, double a1, double a2, double a3, double a4, double a5)
        {
            A0 = a0;
            A1 = a1;
            A2 = a2;
            A3 = a3;
            A4 = a4;
            A5 = a5;
        }

        public double A0 { get; }
        public double A1 { get; }
        public double A2 { get; }
        public double A3 { get; }
        public double A4 { get; }
        public double A5 { get; }
    }
}
