namespace SellaLor.Model.Stream
{
    /// <summary>
    /// The phase a stream execution has reached ("latestPhase").
    /// </summary>
    public class StreamExecutionPhase
    {
    }
}
