/*
 * Reads and writes named string options in the per-user application-data registry key. A failed
 * read returns the supplied default and a failed write is silently ignored.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace GUIAssayDesign
{
	internal class ProgramOptions
	{
		public static string GetOption(string name, string def)
        {
            try
            {
				using ( RegistryKey key = Application.UserAppDataRegistry)
				{
					// A missing name yields def; a stored non-string value fails the cast and also
					// falls back to def.
					return (string) key.GetValue(name, def);
				}
           }
           catch
           { 
               return def;
           }
		}

		public static void SetOption(string name, string value)
        {
            try
            {
				using ( RegistryKey key = Application.UserAppDataRegistry)
				{
                    key.SetValue(name, value, RegistryValueKind.String); 
				}
            }
            catch
            { 
            }
        }
    }
}
