using SellaLor.Model.Resource;

namespace Melletra.DotNetCore.Rendering.Utility.Domain
{
    /// <summary>
    /// The picture part of a CardImage (the SDK's CardImageData, holding the Bitmap), under the
    /// name the rendering code creates it by.
    /// </summary>
    public class Image : CardImageData
    {
    }
}
