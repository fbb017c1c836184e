// Stands in for the IDeserializer of Xamarin.Forms.Platform.Android: Application.Properties are kept in
// PropertyStore.forms in the app's data folder, so they last from one run to the next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class Deserializer : IDeserializer
    {
        const string PropertyStoreFile = "PropertyStore.forms";
        static readonly object _lock = new object();

        static string StorePath => Path.Combine(global::Android.App.Application.DataDirectory, PropertyStoreFile);

        /// <summary>
        /// The file is read on the calling thread and an already finished task is returned, whereas
        /// Xamarin.Forms does the read inside Task.Run.
        /// </summary>
        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (_lock)
            {
                if (!File.Exists(StorePath))
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }

                try
                {
                    using (var stream = File.OpenRead(StorePath))
                    {
                        var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                        return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(stream));
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning("Xamarin.Forms PropertyStore", $"Exception while reading Application properties: {ex}");
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (_lock)
            {
                var temporary = StorePath + ".tmp";
                using (var stream = File.Create(temporary))
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                }

                File.Copy(temporary, StorePath, true);
                File.Delete(temporary);
            }

            return Task.CompletedTask;
        }
    }
}
