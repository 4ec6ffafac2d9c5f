using System;

namespace Core.SceneConfigurator
{
    /// <summary>
    /// Тип сериализации данных. Предполагается, что вся данная не в статических словарях или в Scriptable Object, хранится в сцене
    /// и данный enum позволяет указать способ сериализации
    /// </summary>
    [Serializable]
    public enum SerializableType
    {
        /// <summary>
        /// Нету сериализации. По умолчанию такое указано у класса данных. 
        /// </summary>
        None, 
        
        /// <summary>
        /// Тип сериализации с помощью протабуфера
        /// </summary>
        Protobuf, 
        
        /// <summary>
        /// Тип сериализации с помощью ньютософта
        /// </summary>
        Newtonsoft
    }
}
