/*
 * Logging abstraction with six levels, Verbose through Fatal, each taking a message template alone
 * or with property values. Only Error, Fatal and Warning have overloads that take an exception,
 * and those overloads take no property values.
 */
namespace Pelberia.Data;

public interface ILogger
{

    void Error(string messageTemplate);
    void Error(string messageTemplate, params object[] propertyValues);
    void Error(Exception ex, string messageTemplate);

    void Fatal(string messageTemplate);
    void Fatal(string messageTemplate, params object[] propertyValues);
    void Fatal(Exception ex, string messageTemplate);

    void Information(string messageTemplate);
    void Information(string messageTemplate, params object[] propertyValues);

    void Debug(string messageTemplate);
    void Debug(string messageTemplate, params object[] propertyValues);

    void Verbose(string messageTemplate);
    void Verbose(string messageTemplate, params object[] propertyValues);

    void Warning(string messageTemplate);
    void Warning(string messageTemplate, params object[] propertyValues);
    void Warning(Exception ex, string messageTemplate);
}
