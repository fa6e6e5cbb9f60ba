/*
 * Registers or removes Windows shell file associations for six extensions, depending on the first
 * command-line argument. Main sends "/regicon" with a program path to RegistExt(path), which
 * writes keys under HKEY_CLASSES_ROOT for each extension, and sends "/unregicon" to UnRegistExt(),
 * which deletes them. Each batch ends with one SHChangeNotify association-change call so the shell
 * reloads icons and open commands. Each extension is handled in its own try block, so one failing
 * extension does not stop the rest.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using RegIcon.Properties;

namespace RegIcon
{
    static class Program
    {
        #region SHChangeNotify API

        /// <summary>
        /// Событие - изменилась ассоциация к файлу.
        /// </summary>
        private const long SHCNE_ASSOCCHANGED = 0x08000000;

        /// <summary>
        /// Оповестить систему о произошедших событиях.
        /// </summary>
        /// <param name="wEventId">Событие из класса SHCNE.</param>
        /// <param name="uFlags">Дополнительные флаги.</param>
        /// <param name="dwItem1">Первый элемент события.</param>
        /// <param name="dwItem2">Второй элемент события.</param>
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        private static extern void SHChangeNotify(IntPtr wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        #endregion SHChangeNotify API

        [STAThread]
        static void Main(string[] argv)
        {
            // With no arguments, or with a first argument that is neither switch, the program
            // exits without touching the registry.
            if (argv.Length < 1)
                return;
            if (argv[0] == "/regicon")
            {
                // "/regicon" without a path argument does nothing.
                if (argv.Length >= 2)
                    RegistExt(argv[1]);
            }
            else
            if (argv[0] == "/unregicon")
            {
                UnRegistExt();
            }
        }

        /// <summary>
        /// The default value of the extension key names the type key. The type key's whole tree is
        /// deleted before the extension key itself. Any exception is swallowed, including the one
        /// thrown when the extension key is missing and key is null.
        /// </summary>
        private static void UnRegistExt(string ext)
        {
            try
            {
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(ext);
                var typeKeyName = key.GetValue(string.Empty) as string;
                // A type key that is already gone does not keep the extension key.
                if (!string.IsNullOrEmpty(typeKeyName))
                    Registry.ClassesRoot.DeleteSubKeyTree(typeKeyName, false);
                key.Close();
                Registry.ClassesRoot.DeleteSubKey(ext);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Four keys are written. The extension key points to the type name, the type key holds the
        /// description, its open command runs path on the file, and DefaultIcon holds an icon
        /// index. If a step throws, the keys written before it stay.
        /// </summary>
        private static void RegistExt(string path, int pos, string ext, string name, string description)
        {
            try
            {
                RegistryKey key = Registry.ClassesRoot.CreateSubKey(ext);
                key.SetValue(string.Empty, name);
                key.Close();

                key = Registry.ClassesRoot.CreateSubKey(name);
                key.SetValue(String.Empty, description);
                key.Close();

                key = Registry.ClassesRoot.CreateSubKey(name + "\\shell\\open\\command");
                // The program path and %1 are both quoted, so paths with spaces reach the shell and
                // the program whole.
                key.SetValue(String.Empty, "\"" + path + "\" \"%1\"");
                key.Close();

                // The icon comes from the running executable, not from path. For example, pos 2
                // gives "<executable>,2".
                key = Registry.ClassesRoot.CreateSubKey(name + "\\DefaultIcon");
                // Иконка для файлов программы - из ресурса этой программы с номером pos.
                key.SetValue(string.Empty, Application.ExecutablePath + "," + pos);
                key.Close();
            }
            catch (Exception)
            {
            }
        }

        private static void UnRegistExt()
        {
            UnRegistExt(".vv");
            UnRegistExt(".vvcrd");
            UnRegistExt(".vvfrm");
            UnRegistExt(".vvscm");
            UnRegistExt(".vvtmp");
            UnRegistExt(".vvskn");

            // Sent once, after all six removals.
            SHChangeNotify(new IntPtr(SHCNE_ASSOCCHANGED), 0, IntPtr.Zero, IntPtr.Zero);
        }

        private static void RegistExt(string path)
        {
            // pos runs from 0 to 5, so each extension gets its own icon index in this executable.
            RegistExt(path, 0, ".vv", "EvreMexFile", Resources.ext_vv);
            RegistExt(path, 1, ".vvcrd", "EvreMexCard", Resources.ext_vvcrd);
            RegistExt(path, 2, ".vvfrm", "EvreMexForm", Resources.ext_vvfrm);
            RegistExt(path, 3, ".vvscm", "EvreMexScheme", Resources.ext_vvscm);
            RegistExt(path, 4, ".vvtmp", "EvreMexFormTemp", Resources.ext_vvtmp);
            RegistExt(path, 5, ".vvskn", "EvreMexSkin", Resources.ext_vvskn);

            SHChangeNotify(new IntPtr(SHCNE_ASSOCCHANGED), 0, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
