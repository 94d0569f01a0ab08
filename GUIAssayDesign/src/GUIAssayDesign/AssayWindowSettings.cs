/*
 * Declares a handler signature with the same parameter types as AssayWindowHandler.
 */
namespace GUIAssayDesign
{
    public delegate void AssayWindowSettings(AssayWindow assay, System.EventArgs e);
}
