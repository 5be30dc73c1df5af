using System;


/// <summary>
/// Character helpers.</summary>
internal class Character
{
    /// <summary>
    /// Returns the character that represents a digit in the given radix</summary>
    /// <returns>'0' to '9' for digits below 10, otherwise 'a' to 'z'</returns>
    /// <exception cref="System.ArgumentOutOfRangeException">when the radix is not between
    /// 2 and 36</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">when the digit is not a valid radix digit for
    /// the given radix</exception>
    public static char forDigit(int digit, int radix)
    {
        if (radix < 2 || radix > 36)
        {
            throw new ArgumentOutOfRangeException("radix");
        }
        if (digit < 0 || digit >= radix)
        {
            throw new ArgumentOutOfRangeException("digit");
        }
        if (digit < 10)
        {
            return (char)(digit + '0');
        }
        // Digits 10 and above map to lowercase letters: forDigit(11, 16) gives 'b', and
        // forDigit(35, 36) gives 'z'.
        return (char)(digit - 10 + 'a');
    }
}
