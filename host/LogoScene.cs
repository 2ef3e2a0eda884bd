static partial class Scenes
{
    /// <summary>
    /// The splash: LogoScript fades its background and logo in and out, then lets the menu load.
    /// </summary>
    public static void BuildLogo()
    {
        var canvas = Obj("LogoCanvas");
        var logo = canvas.AddComponent<LogoScript>();
        logo.PanelBackground = Img("PanelBackground", canvas);
        logo.Logo = Img("Logo", canvas);
    }
}
