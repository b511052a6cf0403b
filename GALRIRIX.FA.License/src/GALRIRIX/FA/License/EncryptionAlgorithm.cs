/*
 * Names symmetric ciphers by number; the storage code here uses only TripleDes.
 */
namespace GALRIRIX.FA.License
{
    enum EncryptionAlgorithm
    {
        Des = 1,
        Rc2 = 2,
        Rijndael = 3,
        TripleDes = 4
    }
}
