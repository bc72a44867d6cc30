/*
 * The body types a character can have, numbered 0 to 4.
 */
namespace Dollhouse.Core
{
    public enum CharacterBodyType
    {
        Adult,
        Baby,
        Child,
        Teenager,
        ChildSocket,
    }
}
