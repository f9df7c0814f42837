/*
 * Contract for presenters; its single member is UnWireEvents.
 */
using System.Windows.Forms;

namespace Installer
{
    internal interface IPresenter
    {
        #region Methods
        void UnWireEvents();
        #endregion
    }	
}
