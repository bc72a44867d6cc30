/*
 * Draws random integers from an inclusive range in three ways: without repeats until every value
 * has been returned once, with no check at all, or differing only from the previous value. Unique
 * draws record each result in asked and count _nrLeft down, and reset clears both so the range can
 * be drawn again. Repeats are avoided by drawing again until an unused value comes up.
 */
using System.Collections;

using UnityEngine;

public class Randomizer
{
    //variables

    int min;

    int max;

    int _nrLeft; //how many numbers are left to get

    /// <summary>
    /// -999999 marks that nothing has been drawn yet, and getSemi checks for it.
    /// </summary>
    int _lastNumber = -999999; //last number retrieved

    public ArrayList asked = new ArrayList();

    //constructor

    public Randomizer(int _min, int _max)
    {
        min = _min;
        max = _max;
        // The count is inclusive, so min 1 and max 8 give 8 values. Abs makes a reversed range
        // count the same.
        _nrLeft = Mathf.Abs(max - min) + 1;
    }

    public Randomizer(NumberRange range)
    {
        min = range.min;
        max = range.max;
        _nrLeft = Mathf.Abs(max - min) + 1;
    }

    //get functions and properties

    //lowest generated value possible

    public int minimum
    {
        get { return min; }
    }

    //highest generated value possible

    public int maximum
    {
        get { return max; }
    }

    //amount of unique numbers left to generate

    public int nrLeft
    {
        get { return _nrLeft; }
    }

    //last generated number

    public int lastNumber
    {
        get { return _lastNumber; }
    }

    public int getRandom()
    {
        // Throws once every value in the range has been returned, and reset makes the range
        // available again.
        if (_nrLeft > 0)
        {
            int i = randomNr(min, max);
            // Draws again until the value is not in asked. A positive _nrLeft means an unused
            // value is still left to find.
            i = checkIfRandom(i, asked);
            asked.Add(i);
            _lastNumber = i;
            _nrLeft -= 1;
            return i;
        }
        else
        {
            throw new System.Exception("You have generated all numbers between min and max, call reset if you want to begin again.(" + min.ToString() + "," + max.ToString() + ")");
        }
    }

    //get a random number without the restriction of calling the same number twic
    //optional

    public int getRandom(bool dontCheck)
    {
        // With dontCheck true the draw neither reads nor updates asked and _nrLeft, so it still
        // works after the range is used up.
        if (_nrLeft > 0 || dontCheck)
        {
            int i = randomNr(min, max);
            if (dontCheck == false)
            {
                i = checkIfRandom(i, asked);
                asked.Add(i);
                _nrLeft -= 1;
            }
            _lastNumber = i;
            return i;
        }
        else
        {
            throw new System.Exception("You have generated all numbers between min and max, call reset if you want to begin again.");
        }
    }

    //get a random number that will not be the same as the last number returned
    //this feature has no memory

    public int getSemi()
    {
        int i = randomNr(min, max);
        if (_lastNumber != -999999 && min != max)
        {
            // Only done when min and max differ, since otherwise no other value exists to draw.
            while (i == _lastNumber) { i = randomNr(min, max); }
        }
        _lastNumber = i;
        return i;
    }

    //resets the Randomizer so it can generate unique numbers again

    public void reset()
    {
        asked = new ArrayList();
        _nrLeft = Mathf.Abs(max - min) + 1;
    }

    //try and keep generating unique random numbers

    int checkIfRandom(int toCheck, ArrayList array)
    {
        if (array.Count == 0) { return toCheck; }
        // Searches every earlier result each time and draws again until the value is new.
        while (array.LastIndexOf(toCheck) != -1)
        {
            toCheck = randomNr(min, max);
        }
        return toCheck;
    }

    //wrapper for fast random nr retrieval

    protected int randomNr(int Lowerbound, int Upperbound)
    {
        // Draws an integer from the inclusive range, with every value equally likely.
        int lo = Mathf.Min(Lowerbound, Upperbound), hi = Mathf.Max(Lowerbound, Upperbound);
        return Random.Range(lo, hi + 1);
    }

    //converts decimal numbers to normal int, removes comma
    //decimals specifies how many decimals should remain

    public static int normalizeFloat(float initialValue, int decimals)
    {
        // Splits the float's text at the decimal point, pads or cuts the fraction to the given
        // number of digits and joins the parts. For example, 3.14 with decimals 3 gives "3"+"140"
        // = 3140, and with decimals 1 it gives 31.
        string[] sts = initialValue.ToString(System.Globalization.CultureInfo.InvariantCulture).Split(char.Parse("."));
        int i;
        try
        {
            i = sts[1].Length;
        }
        catch
        {
            // When the text has no decimal point, the fraction is taken as "0", so 5 with decimals
            // 2 gives 500.
            i = 1;
            sts = new string[2] { sts[0], "0" };
        }

        if (i == decimals) { return int.Parse(sts[0] + sts[1]); }
        else if (i < decimals)
        {
            while (i < decimals)
            {
                sts[1] = sts[1] + "0"; i++;
            }
        }
        else
        {
            i = decimals; sts[1] = sts[1].Substring(0, i);
        }

        return int.Parse(sts[0] + sts[1]);
    }
}
