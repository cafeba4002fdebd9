/*
 * Packs a level setup into a four-digit decimal number and reads it back: from the thousands digit
 * down, the digits are game type, goal, spawn point and lock state. ParseByteData splits a number
 * into a BData through GetRegister. Decode renders a four-character string as a sentence.
 * CreateRandomLevel builds a number digit by digit from DigitsList, which Init fills on first use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class ByteDataParser
{
    /// <summary>
    /// BData (byteData) sctructure
    /// </summary>
    public static string Description = @"
ByteData

1 - Game Type
	1 - TimerBased
	2 - KillsBased
	3 - Unlimited Survival
	4 - Story

2 - Goal
	Kills / 10 or Time in minutes

3 - SpawnPoint
	ID

4 - Locked State
	0 - Unlocked
	1 - Locked
	1 - Locked Forewer
	";

    /// <summary>
    /// Allowed values for each digit, from the units up: lock state, spawn point, goal, game type.
    /// CreateRandomLevel pairs DigitsList[n] with place value 10^n, so this order must stay in step
    /// with Init.
    /// </summary>
    static readonly int[] digit1 = new int[] { 0, 1, 2 };
    static readonly int[] digit2 = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
    static readonly int[] digit3 = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
    static readonly int[] digit4 = new int[] { 1, 2, 3, 4 };
    static List<int[]> DigitsList = new List<int[]>();

    private static void Init()
    {
        // DigitsList is static, so the Count check keeps repeated calls from appending the arrays
        // again.
        if (DigitsList.Count <= 0)
        {
            DigitsList.Add(digit1);
            DigitsList.Add(digit2);
            DigitsList.Add(digit3);
            DigitsList.Add(digit4);
        }        
    }

    public static BData ParseByteData(int ByteData)
    {
        Init();
        BData data = new BData();
        // Register 4 is the thousands digit. A 0 or 5-9 there returns null, which Decode reports
        // as a parse error.
        switch (GetRegister(ByteData, 4))
        {
            case 1: data.GameType = BData._GameType.SurvivialByTime; break;
            case 2: data.GameType = BData._GameType.FragGoal; break;
            case 3: data.GameType = BData._GameType.SurvivalEndless; break;
            case 4: data.GameType = BData._GameType.Story; break;
            default: return null;
        }
        // The hundreds digit fills both goals whatever the type: a 5 gives FragGoal 50 and
        // TimeGoal 5.
        data.FragGoal = GetRegister(ByteData, 3) * 10;
        data.TimeGoal = GetRegister(ByteData, 3);
        data.SpawnPoint = GetRegister(ByteData, 2);
        data.LockedByDefault = GetRegister(ByteData, 1) == 1;
        data.LockedForewer = GetRegister(ByteData, 1) == 2;
        return data;
    }

    public class BData
    {
        public enum _GameType
        { 
            SurvivialByTime = 0,
            SurvivalEndless = 1,
            FragGoal = 2, 
            Story = 3 
        }
        public _GameType GameType;
        public int FragGoal;
        public int TimeGoal;
        public int SpawnPoint;
        public bool LockedByDefault;
        public bool LockedForewer;
    }

    /// <summary>
    /// Returns the digit at position register, counting the units digit as 1. For 2531 with
    /// register 3, upper is 100, 2531 / 100 = 25 and 25 % 10 = 5. A negative ByteData yields a
    /// negative digit, because C# % keeps the dividend's sign.
    /// </summary>
    private static int GetRegister(int ByteData, int register)
    {
        int result = -1;
        int upper = 1;
        for (int i = 1; i < register; i++)
        {
            upper *= 10;
        }
        result = ByteData / upper % 10;
        return result;
    }

    public static string Decode(string code)
    {
        // Only the length is checked, and Convert.ToInt32 throws on non-numeric text. "2531" gives
        // "Kill 50 zombies at spawn point № 3. Level is Locked".
        if (code.Length != 4)
            return "ByteData must contain 4 digit";
        BData data = ParseByteData(Convert.ToInt32(code));
        if (data == null)
            return "Parse error";
        string result = string.Empty;
        result += data.GameType == BData._GameType.FragGoal ? "Kill " + data.FragGoal + " zombies ":string.Empty;
        result += data.GameType == BData._GameType.SurvivialByTime ? "Survive " + data.TimeGoal + " minutes " : string.Empty;
        result += data.GameType == BData._GameType.SurvivalEndless ? "Survive " : string.Empty;
        result += data.GameType == BData._GameType.Story ? "Story " : string.Empty;
        result += "at spawn point № " + data.SpawnPoint + ". ";
        result += data.LockedByDefault || data.LockedForewer ? "Level is Locked" : "Level is unlocked";
        return result;
    }
    /// <summary>
    /// Генерирует случайное число из словаря DigitsList[i] каждый i-тый разряд числа
    /// </summary>
    /// <param name="clamp">Каждый (i-тый) разряд выходного числа меньше или равен каждому (i-тому) разряду входного числа</param>
    /// <returns></returns>
    public static int CreateRandomLevel(int clamp = 9999)
    {
        int NumbersSumm = 0, placeValue = 1;
        Init();
        // Each draw from DigitsList[n] is capped at clamp's digit in the same place and added at
        // 10^n. With clamp 2931 the units are capped at 1, the tens at 3, the hundreds at 9 and
        // the thousands at 2. A 0 in clamp forces that digit to 0.
        for (int n = 0; n < DigitsList.Count; n++)
        {
            int RandomDigit = GetRandomDigit(DigitsList[n]);
            int upperClamp = GetRegister(clamp, n + 1);
            NumbersSumm += RandomDigit > upperClamp ? upperClamp * placeValue : RandomDigit * placeValue;
            placeValue *= 10;
        }
        return NumbersSumm;
    }

    static int GetRandomDigit(int[] array)
    {
        // Picks from the min..max range of the array, not from its elements, so only contiguous
        // arrays give the listed values. Utils.RandomRange includes the max.
        return Utils.RandomRange(Mathf.Min(array), Mathf.Max(array));
    }
}
