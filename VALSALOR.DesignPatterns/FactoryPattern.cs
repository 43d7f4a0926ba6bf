namespace VALSALOR.DesignPatterns
{
    /// <summary>
    /// 简单工厂模式 Factory Pattern
    /// </summary>
    /// <typeparam name="T">具体类</typeparam>
    /// <typeparam name="K">接口</typeparam>
    public class FactoryPattern<K, T> where T : class, K, new()
    {
        /// <summary>
        /// Each call builds a new T; the new() constraint makes T need a public parameterless
        /// constructor.
        /// </summary>
        public static K CreateInstance()
        {
            return new T();
        }
    }
}
