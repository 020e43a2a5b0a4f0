using Autofac;

namespace DorviVio.Windows.Common.Wpf
{
    public class CommonWpfModule : Module
    {
        #region Public Methods

        /// <summary>
        /// Registers nothing; loading this module leaves the container unchanged.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
        }

        #endregion Public Methods
    }
}
