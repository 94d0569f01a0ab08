/*
 * Lists three button layouts with explicit integer values 0 to 2.
 */
namespace Sellezo.PyroSmart.Exceptions
{
    public enum ErrorDialogButtons
    {
        /// <summary>
        /// Ok is 0, so an unassigned field of this enum holds Ok.
        /// </summary>
        Ok=0,
        SaveContinueQuit=1,
        SaveOk=2
    }
}
