namespace Raptor.Shared
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Специфическое исключение, которое должно выбрасываться, когда
    /// исключение пойманное в режиме выполнения связано с плагином.
    /// </summary>
    [Serializable()]
    public sealed class UnknownException : Exception
    {
        // Конструктор, отложенный при десериализации
        private UnknownException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Keeps the original exception as inner, so its stack trace survives the rewrap.
        /// </summary>
        public UnknownException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public UnknownException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Overloads follow the standard exception constructor set.
        /// </summary>
        public UnknownException()
            : base()
        {
        }
    }
}
