/*
 * Declares four task run states; their numeric values are 0 to 3, in the order listed.
 */
namespace Obremex.Download
{
    public enum TaskRunStatus
    {
        Planing,
        Searching,
        Downloading,
        Over
    }
}
