/*
 * Gives increasing int ids from one static counter shared by all callers: the first call returns
 * 1, then 2, 3.
 */
namespace Installer
{
	public class UIDGenerator
	{
        #region Static fields
        private static int m_lastId = 0;
        #endregion

        #region Methods
        public static int NewId()
        {
            UIDGenerator.m_lastId += 1;
            return UIDGenerator.m_lastId;
        }
        #endregion
	}
}
