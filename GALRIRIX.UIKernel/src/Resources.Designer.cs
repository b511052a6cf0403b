namespace GALRIRIX.UIKernel
{
    public class Resources
    {
        public Resources()
        {
        }
    }
}
