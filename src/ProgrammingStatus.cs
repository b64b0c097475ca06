/*
 * Passed by value as a struct, so a callee's edits stay local.
 */
namespace ConfRadio
{
    public struct ProgrammingStatus
    {
        public bool Sending;
        public string Response;     
    }
}
