/*
 * Prepares the database once per process: InitAsync fixes the file path in app data, copies the
 * packaged seed when the file is absent, and marks setup done. GetConnection depends on that
 * static state and throws until InitAsync has finished successfully.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.Maui.Storage;

namespace ClientCBTMobile.Data
{
    public static class DatabaseInitializer
    {
        private static bool _initialized;

        public static string DatabasePath { get; private set; }

        public static async Task InitAsync()
        {
            if (_initialized)
            {
                return;
            }

            DatabasePath = Path.Combine(FileSystem.AppDataDirectory, "QuizLite.db");

            if (!File.Exists(DatabasePath))
            {
                // Any failure while opening or copying is replaced by FileNotFoundException, and
                // the original exception is discarded.
                try
                {
                    using Stream sourceStream = await FileSystem.OpenAppPackageFileAsync("QuizLite.db");
                    using FileStream destinationStream = File.Create(DatabasePath);
                    await sourceStream.CopyToAsync(destinationStream);
                }
                catch
                {
                    throw new FileNotFoundException("Embedded 'QuizLite.db' not found in app package. Ensure it's in Resources/Raw and Build Action is MauiAsset.");
                }
            }

            // Set only after a successful copy or an existing file, so a failed call leaves later
            // calls free to retry.
            _initialized = true;
        }

        public static SqliteConnection GetConnection()
        {
            if (!_initialized || string.IsNullOrEmpty(DatabasePath))
            {
                throw new InvalidOperationException("Database has not been initialized. Call InitAsync() first.");
            }

            return new SqliteConnection("Data Source=" + DatabasePath);
        }
    }
}
