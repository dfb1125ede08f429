using System;
using System.Net.Http;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры отчета об используемой конфигурации
    /// </summary>
    public class ReportingParams
    {
        /// <summary>
        /// Создание экземпляра <see cref="ReportingParams"/>.
        /// </summary>
        /// <param name="eventId">Уникальный идентификатор операции</param>
        /// <param name="requestUri">URI запроса</param>
        /// <param name="content">Содержимое</param>
        public ReportingParams(string eventId, Uri requestUri, StringContent content)
        {
            // Holds an already built request URI and content; this class has no response mapper of
            // its own.
            EventId = eventId;
            RequestUri = requestUri;
            Content = content;
        }

        /// <summary>
        /// Уникальный идентификатор операции
        /// </summary>
        [StringifyIncluded]
        [ParamName("event_id")]
        public string EventId { get; }

        /// <summary>
        /// URI запроса
        /// </summary>
        [StringifyIncluded]
        [ParamName("request_uri")]
        public Uri RequestUri { get; }

        /// <summary>
        /// Содержимое
        /// </summary>
        [StringifyIncluded]
        [ParamName("content")]
        public StringContent Content { get; }

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
