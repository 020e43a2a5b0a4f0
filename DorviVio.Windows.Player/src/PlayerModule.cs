/*
 * Autofac module that registers the player window and media server in the container.
 */
namespace DorviVio.Windows.Player
{
    using Autofac;
    using DorviVio.Windows.Player.Modules.MediaPlayer;
    using DorviVio.Windows.Player.Modules.MediaPlayer.Services;

    public class PlayerModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<MediaPlayerWindow>();
            // Unlike the window, one server instance is shared by every resolve from the
            // container.
            builder.RegisterType<MediaServer>().SingleInstance();
        }
    }
}
