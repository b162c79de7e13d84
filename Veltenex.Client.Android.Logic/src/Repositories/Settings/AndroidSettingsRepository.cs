/*
 * Backs the shared settings repository with a private Android SharedPreferences file. Initialize
 * must run before any getter or setter, because every accessor uses _prefs, which stays null until
 * then. Each write opens an editor, applies one change and commits it synchronously. Objects are
 * stored as strings: they are binary-formatted with BinaryFormatter, Base64-encoded, and decoded
 * in reverse when read.
 */
using System;
using System.IO;
using Android.Content;
using Veltenex.Client.Common.Logic.Repositories.Settings;

namespace Veltenex.Client.Android.Logic.Repositories.Settings
{
    public class AndroidSettingsRepository : BaseSettingsRepository
    {
        private ISharedPreferences _prefs;
        private const string SettingFileName = "veltenex.settings";

        public AndroidSettingsRepository()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // Private mode limits the file to this app. The same name always reopens the same
            // preferences file, so stored values survive restarts.
            _prefs = global::Android.App.Application.Context.GetSharedPreferences(SettingFileName, FileCreationMode.Private);
        }

        protected override void RemoveValue(string key)
        {
            var editor = _prefs.Edit();
            editor.Remove(key);
            editor.Commit();
        }

        protected override void ClearValues()
        {
            var editor = _prefs.Edit();
            editor.Clear();
            editor.Commit();
        }


        protected override bool GetBoolValue(string key)
        {
            // A missing key reads as false, which cannot be told apart from a stored false.
            return _prefs.GetBoolean(key, false);
        }

        protected override void SetBoolValue(string key, bool value)
        {
            var editor = _prefs.Edit();
            editor.PutBoolean(key, value);
            editor.Commit();
        }


        protected override int GetIntValue(string key)
        {
            // A missing key reads as 0.
            return _prefs.GetInt(key, 0);
        }

        protected override void SetIntValue(string key, int value)
        {
            var editor = _prefs.Edit();
            editor.PutInt(key, value);
            editor.Commit();
        }

        protected override string GetStringValue(string key)
        {
            return _prefs.GetString(key, null);
        }

        protected override void SetStringValue(string key, string value)
        {
            var editor = _prefs.Edit();
            // A null value removes the key rather than storing it, so GetStringValue then returns
            // its null default, the same as for a key never set.
            if (value == null)
            {
                editor.Remove(key);
            }
            else
            {
                editor.PutString(key, value);
            }
            editor.Commit();
        }

        protected override T GetObjectValue<T>(string key)
        {
            return Deserialize<T>(_prefs.GetString(key, null));
        }

        protected override void SetObjectValue(string key, object value)
        {
            // A null object serializes to null, which SetStringValue turns into a key removal.
            SetStringValue(key, Serialize(value));
        }

        private static string Serialize(object value)
        {
            if (value == null)
            {
                return null;
            }
            var memoryStream = new MemoryStream();
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Serialize(memoryStream, value);
            return System.Convert.ToBase64String(memoryStream.ToArray());
        }

        private static T Deserialize<T>(string serializedValue)
        {
            if (serializedValue == null)
            {
                // An absent key yields default(T): null for reference types, and zero or false for
                // value types.
                return default(T);
            }

            var memoryStream = new MemoryStream(System.Convert.FromBase64String(serializedValue));
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The cast throws InvalidCastException if the stored object is not a T.
            return (T)formatter.Deserialize(memoryStream);
        }
    }
}
