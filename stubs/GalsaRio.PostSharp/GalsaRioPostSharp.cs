// Stand-in for the maker's aspect library on PostSharp (not served): the types of the root
// namespace GalsaRio.PostSharp that the code uses. Nothing is woven.
namespace GalsaRio.PostSharp
{
    /// <summary>Where a log record comes from (the code passes it as the int Source of [Log]).</summary>
    public enum LoggingSource
    {
        UI,
    }
}
