/*
 * Declares an event handler signature whose sender is an AssayWindow, not object.
 */
namespace GUIAssayDesign
{
    public delegate void AssayWindowHandler(AssayWindow assayWindow, System.EventArgs e);
}
