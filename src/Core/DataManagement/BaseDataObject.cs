/*
 * Gives data objects shared file helpers. Paths are resolved against DataController's data
 * directory, which is created if missing. Serialization goes through the controller that
 * StartSceneMonoFile creates in Awake, so these helpers need that Awake to have run. Subclasses
 * supply Write and Read and decide which file they use.
 */
using System;
using System.IO;
using Core.DataManagement;
using CustomLogger;
using UnityEngine;
using Object = UnityEngine.Object;
using Core.SceneConfigurator;

namespace Core.DataManagement {
    public abstract class BaseDataObject : IData {
        /// <summary>
        ///     DataPath для фалов которые должны сохранятся в постоянное хранилище.
        /// </summary>
        protected abstract string DataPath { get; }

        

        /// <summary>
        ///     Верная запись данных.
        /// </summary>
        public abstract void Write();

        public abstract BaseDataObject Read();

        protected void WriteDataToFile(string filePath) {
            var fullPath = DataController.GetPathForData();
            var writePath = Path.Combine(fullPath, filePath);

            if (!Directory.Exists(fullPath)){
            Directory.CreateDirectory(fullPath);
        }

            // The object is passed typed as BaseDataObject, so the serializer decides how the
            // runtime subclass is written.
            StartSceneMonoFile.SerializedController.Serialize<BaseDataObject>(writePath, this);
        }

        protected T ReadDataFromFile<T>(string filePath) where T : IData {
            var fullPath = DataController.GetPathForData();
            var readPath = Path.Combine(fullPath, filePath);
            // The directory is created on read as well. A missing file is left to the serializer.
            if (!Directory.Exists(fullPath)){
                Directory.CreateDirectory(fullPath);
            }
            var dataObj = StartSceneMonoFile.SerializedController.DeSerialize<T>(readPath);
            return dataObj;
        }
    }
}
