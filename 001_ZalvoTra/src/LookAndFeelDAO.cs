/*
 * Declares a class with no state and no members beyond a constructor.
 */
namespace ZalvoTra {
        public class LookAndFeelDAO {
                public LookAndFeelDAO ()
		{
                }
        }
}
