/*
 * Entities that report through IsValid whether their own fields are acceptable.
 */
namespace Dal.Entities.Interfaces
{
    public interface IValidatable
    {
        bool IsValid();
    }
}
