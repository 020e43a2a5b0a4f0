namespace DorviVio.Windows.Common
{
    /// <summary>
    /// Defines the <see cref="IApiVersionProvider"/>: which server generation and version the
    /// client talks to.
    /// </summary>
    public interface IApiVersionProvider
    {
        bool IsV13 { get; }

        bool IsVersion_7_1_1();

        bool IsVersion_7_2_2();

        bool IsVersion_8_0_1();

        bool IsVersion_8_1_0();

        bool IsVersion_8_1_1();

        bool IsVersion_9_1_1();

        bool IsVersion_9_2_1();
    }
}
