namespace DorviVio.Windows.ThirdSight.Interfaces
{
    /// <summary>
    /// Interface used to hold the configuration for ThirdSight module
    /// </summary>
    public interface IThirdSightConfig
    {
        /// <summary>
        /// Enable/Disable the ThirdSight module
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
