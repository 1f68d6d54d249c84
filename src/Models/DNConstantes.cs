/*
 * Defines an enum whose two members are fixed to the integers 5 and 6.
 */
namespace StoreExecution.Models
{
    public enum EstudioEnum
    {
        Talvatec = 5,
        Demo = 6
    }   
}
