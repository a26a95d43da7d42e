namespace utils
{
    /// <summary>
    ///     A plain rectangle (Flash's Rectangle): x and y of one corner, width and height. Which
    ///     corner y names is set with RectAdapter.SetUnityPers.
    /// </summary>
    public class Rectangle
    {
        public float x;
        public float y;
        public float width;
        public float height;
    }
}
