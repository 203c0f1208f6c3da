/*
 * Declares an entry point and a Hi method, both with empty bodies.
 */
namespace wex_Other2
{
    public class Program
    {
        private static void Main(string[] args)
        {
        }

        public static void Hi()
        {
        }
    }
}
