/*
 * An inclusive range of integers, as Randomizer draws from it.
 */
[System.Serializable]
public struct NumberRange
{
    public int min;

    public int max;
}
