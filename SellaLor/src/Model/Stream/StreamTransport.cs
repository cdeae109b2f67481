namespace SellaLor.Model.Stream
{
    /// <summary>
    /// How data reaches a stream ("transport" of a stream).
    /// </summary>
    public class StreamTransport
    {
    }
}
