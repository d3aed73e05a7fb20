/*
 * Adds, removes and checks a context-menu entry that Explorer shows for files of every type,
 * through keys under HKEY_CLASSES_ROOT\*\shell. AddToConextmenue creates the menu key and then its
 * command subkey. RemoveFromContextmenue deletes them in the reverse order. IsRegistryKeySet
 * reports whether the command subkey exists.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ixvatro.synclient.winform.component
{
    static class Contextmenue
    {
        /// <summary>
        /// The "*" class applies the entry to all file types. The command key below is a child of
        /// this key, so the two paths have to stay in step.
        /// </summary>
        const string MenuName = @"*\shell\NewMenuOption";
        const string Command = @"*\shell\NewMenuOption\command";

        /// <summary>
        /// name becomes the menu text, stored as the menu key's default value. path is the program
        /// to launch. If either key cannot be created, its value is skipped. Any registry error is
        /// shown in a message box instead of being thrown.
        /// </summary>
        public static void AddToConextmenue(string name,string path)
        {
            RegistryKey RegMenu = null;
            RegistryKey RegCommand = null;

            try
            {
                RegMenu = Registry.ClassesRoot.CreateSubKey(MenuName);

                if (RegMenu != null) RegMenu.SetValue("", name);

                RegCommand = Registry.ClassesRoot.CreateSubKey(Command);

                // The shell replaces %1 with the selected file when the entry is clicked. Both are
                // quoted, so paths with spaces stay one argument each.
                if (RegCommand != null) RegCommand.SetValue("", "\"" + path + "\" \"%1\"");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
              // Both keys are closed here whether or not a write failed. Either key may still be
              // null at this point.
              if (RegMenu != null) RegMenu.Close();
              if (RegCommand != null) RegCommand.Close();
            }
        }

        /// <summary>
        /// The command subkey is deleted first, because DeleteSubKey refuses to remove a key that
        /// still has subkeys. Any failure is swallowed, so a partial removal is possible and goes
        /// unreported.
        /// </summary>
        public static void RemoveFromContextmenue()
        {
            try
            {
                RegistryKey RegMenu = Registry.ClassesRoot.OpenSubKey(Command);

                if (RegMenu != null)
                {
                    RegMenu.Close();
                    Registry.ClassesRoot.DeleteSubKey(Command);
                }

                RegMenu = Registry.ClassesRoot.OpenSubKey(MenuName);

                if (RegMenu != null)
                {
                    RegMenu.Close();
                    Registry.ClassesRoot.DeleteSubKey(MenuName);
                }            
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Only the command subkey is checked. A menu key left without a command counts as not set.
        /// </summary>
        public static bool IsRegistryKeySet()
        {
            RegistryKey RegCommand = Registry.ClassesRoot.OpenSubKey(Command);
            if (RegCommand != null)
            {
                RegCommand.Close();
                return true;
            }
            return false;
        }
    }
}
