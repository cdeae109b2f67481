namespace Melletra.DotNetCore.Rendering.Utility
{
    /// <summary>
    /// Where NaturalPosition puts an overlay across the background.
    /// </summary>
    public enum HorizontalPosition
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Where NaturalPosition puts an overlay down the background.
    /// </summary>
    public enum VerticalPosition
    {
        Top,
        Middle,
        Bottom
    }
}
