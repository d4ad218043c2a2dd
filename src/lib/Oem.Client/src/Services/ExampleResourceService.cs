/*
 * Resource service that uses the light theme and loads its resources as soon as it is constructed.
 */
using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services
{
    public class ExampleResourceService : ResourceService
    {
        /// <inheritdoc />
        protected override bool IsDarkTheme => false;

        public ExampleResourceService()
        {
            Load();
        }
    }
}
