/*
 * Contract for storing Logs entries and for recording errors, with or without a message.
 */
using Web.Framework.Common.Domain.Entity;

namespace Web.Framework.Common.Infrastructure.Services
{
    public interface ILogsService
    { 
        void Insert(Logs item);
        void LogError();
        void LogError(string errorMessage);
    }
}
