/*
 * Registered with the Xamarin.Forms DependencyService as the ISQLitePlatform implementation, it
 * opens the app's single SQLite file for synchronous or async use. Each call to either method
 * builds a new connection to the same path, so the caller owns the connection it gets back.
 */
using System;
using System.IO;
using SQLite;
using StoreExecution.Interfaces;
using StoreExecution.Servicios;

[assembly: Xamarin.Forms.Dependency(typeof(SQLitePlatform))]
namespace StoreExecution.Servicios
{
    /// <summary>
    /// Base de datos local de la aplicación: un archivo SQLite en la carpeta de datos de la app.
    /// </summary>
    public class SQLitePlatform : ISQLitePlatform
    {
        #region Variables
        private const string NombreBaseDatos = "StoreExecution.db3";
        /// <summary>
        /// Create makes the first open produce the file, and FullMutex serializes use of each
        /// connection across threads.
        /// </summary>
        private const SQLiteOpenFlags Banderas = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex;
        #endregion

        #region Methods
        public static string Mt_RutaBaseDatos()
        {
            // Personal is the app's private documents folder, and SpecialFolderOption.Create makes
            // that folder if it does not exist yet.
            string carpeta = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            return Path.Combine(carpeta, NombreBaseDatos);
        }

        public SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(Mt_RutaBaseDatos(), Banderas);
        }

        public SQLiteAsyncConnection GetConnectionAsync()
        {
            return new SQLiteAsyncConnection(Mt_RutaBaseDatos(), Banderas);
        }
        #endregion
    }
}
