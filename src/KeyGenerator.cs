/*
 * Returns a random int from 1,000,000,000 to 2,147,483,646: four cryptographic random bytes form a
 * uint, which is reduced modulo 1,147,483,647 and offset by one billion.
 */
using System;
using System.Security.Cryptography;

public class KeyGenerator
{
    public static int GenerateXORKey()
    {
        byte[] bytes = new byte[4];
        using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        {
            random.GetBytes(bytes);
        }
        uint value = BitConverter.ToUInt32(bytes, 0);
        int gameKey = 1000000000 + (int)(value % (uint)(int.MaxValue - 1000000000));
        
        return gameKey;
    }
}
