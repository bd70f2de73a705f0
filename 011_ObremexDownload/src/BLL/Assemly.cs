/*
 * Plain data holder pairing an assembly's name with its number.
 */
namespace Obremex.Download.BLL
{
    public class Assemly
    {
        public string Name { get; set; }
        public string Number { get; set; }
    }
}
