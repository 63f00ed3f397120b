namespace Raptor.Shared
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Исключение, которое должен выбрасывать плагин дабы показать,
    /// что в плагине что-то пошло не так.
    /// </summary>
    [Serializable]
    public class PluginException : Exception
    {
        /// <summary>
        /// Required so that instances can be rebuilt during deserialization.
        /// </summary>
        protected PluginException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public PluginException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public PluginException(string message)
            : base(message)
        {
        }

        public PluginException()
        {
        }
    }

    /// <summary>
    /// Команда выдается в том случае, когда файл сейчас недоступен для скачивания с данного сервера (Превышен лимит бесплатного скачивания с текущего IP).
    /// После выбрасывания исключения, сервер продолжит работать согласно выделенному времени,
    /// а для файла будет установлен статус AvaitingTimeToDownload.
    /// </summary>
    [Serializable]
    public sealed class NeedToWaitException : PluginException
    {
        /// <summary>
        /// How long to wait before the next attempt. The constructors without a time leave it as
        /// TimeSpan.Zero.
        /// </summary>
        private TimeSpan _time;

        public TimeSpan WaitingTime
        {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// The name "WaitingTime" must match the name read in the private deserialization
        /// constructor, or the wait time is lost.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("WaitingTime", _time, typeof(TimeSpan));
        }

        /// <summary>
        /// 90 seconds gives 00:01:30. NaN makes TimeSpan.FromSeconds throw ArgumentException, and a
        /// value too large for TimeSpan makes it throw OverflowException.
        /// </summary>
        public NeedToWaitException(string message, double seconds)
            : base(message)
        {
            _time = TimeSpan.FromSeconds(seconds);
        }

        public NeedToWaitException(string message, TimeSpan time)
            : base(message)
        {
            _time = time;
        }

        /// <summary>
        /// Rebuilds the wait time that GetObjectData stored, using the same name and the same type.
        /// </summary>
        private NeedToWaitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _time = (TimeSpan)info.GetValue("WaitingTime", typeof(TimeSpan));
        }

        public NeedToWaitException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public NeedToWaitException(string message)
            : base(message)
        {
        }

        public NeedToWaitException()
        {
        }
    }

    /// <summary>
    /// Команда выдается в том случае, когда соединение было внезапно оборвано из-за банального обрыва связи с интернетом.
    /// После выбрасывания исключения, сервер перейдет в режим ожидания (от пользователя будут скрыты все параметры) до тех пор,
    /// пока не восстановится соединение с интернетом. После восстановление скачивание файла автоматически возобновится.
    /// </summary>
    [Serializable]
    public sealed class ConnectionLostException : PluginException
    {
        /// <summary>
        /// Adds no fields, so the base constructor restores everything it needs.
        /// </summary>
        private ConnectionLostException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ConnectionLostException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ConnectionLostException(string message)
            : base(message)
        {
        }

        public ConnectionLostException()
        {
        }
    }

    /// <summary>
    /// Команда выдается в том случае, когда смена IP не даёт результата,
    /// что означает остановка работы сервера и перемещение файла в статус Error.
    /// Не смотря на то, что смена IP осуществляется механизмами Raptor, выбросить эту команду может
    /// и плагин, если например он производит свои действия для смены IP.
    /// </summary>
    [Serializable]
    public sealed class IPFailedException : PluginException
    {
        /// <summary>
        /// Private is enough because the class is sealed and only deserialization calls this
        /// constructor.
        /// </summary>
        private IPFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public IPFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public IPFailedException(string message)
            : base(message)
        {
        }

        public IPFailedException()
        {
        }
    }

    /// <summary>
    /// Команда выдается в том случае, когда не получается скачать файл из-за ошибки на стороне сервера
    /// (например файл не существует). После выбрасывания этой команды, сервер будет остановлен,
    /// а для файла будет установлен статус Error.
    /// </summary>
    [Serializable]
    public sealed class CriticalServerException : PluginException
    {
        private CriticalServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public CriticalServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public CriticalServerException(string message)
            : base(message)
        {
        }

        public CriticalServerException()
        {
        }
    }
}
