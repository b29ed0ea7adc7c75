namespace Ocr.RegEx
{
    /// <summary>
    /// The opaque state of a Machine, passed back to it on each transition. States are compared
    /// by value where a search keys on them.
    /// </summary>
    public interface IMachineState
    {
    }
}
