/*
 * Lists four symmetric ciphers; values start at one, so zero names none.
 */
using System.Security.Cryptography;

namespace App
{
    enum CipherAlgorithm
    {
        Des = 1, Rc2 = 2, Rijndael = 3, TripleDes = 4
    }
}
