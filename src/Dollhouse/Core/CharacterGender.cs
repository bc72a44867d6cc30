/*
 * The two genders a character can have: Male 0, Female 1.
 */
namespace Dollhouse.Core
{
    public enum CharacterGender
    {
        Male,
        Female,
    }
}
