/*
 * Numbers four symmetric cipher choices from 1, leaving zero unnamed.
 */
using System.Security;
using System.Security.Cryptography;

namespace GALRIRIX.License
{
    enum EncryptionAlgorithm
    {
        Des = 1,
        Rc2 = 2,
        Rijndael = 3,
        TripleDes = 4
    }
}
