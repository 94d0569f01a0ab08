/*
 * Declares an event handler signature whose sender is a ProjectWindow.
 */
namespace GUIAssayDesign
{
    public delegate void ProjectWindowHandler(ProjectWindow projectwindow, System.EventArgs e);
}
