/*
 * Logger that appends each record to the file path read from Config at construction. Each record
 * is written as a severity and local timestamp line, then the message if non-empty, then the
 * formatted exception. A per-instance lock serializes writers, and the file is opened and closed
 * for every record. formatException shortens expected exceptions to their message and flattens
 * aggregate exceptions recursively.
 */
using System;
using System.ComponentModel;
using System.IO;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Tools.Logs;

namespace BrisaVo.Core
{
    class FileLogger : ILogger
    { 
		private readonly string filePath;
        private readonly object syncObject = new object();

        public FileLogger()
        {
            filePath = Config.Log.FilePath;
        }

        public void Log(ILogRecord logRecord)
        {
            lock (syncObject)
            {
                // The file is opened per record, so no handle stays held between calls.
                using (var file = File.AppendText(filePath))
                {
                    file.WriteLine($"{logRecord.Severity} | {DateTime.Now}");
                    
                    if (logRecord.Message.IsNotEmpty())
                    {
                        file.WriteLine(logRecord.Message);
                    }

                    if (logRecord.Exception != null)
                    {
                        file.WriteLine(formatException(logRecord.Exception));
                    }
                }
            }
        }

        private string formatException(Exception exception)
        {
            // Warning, user and IsComPort exceptions log their message only, without a stack
            // trace.
            var cannotBeDisplayed = exception is WarningException ||
                                    exception is UserException ||
                                    exception.IsComPort();

            if (cannotBeDisplayed)
            {
                return exception.Message;
            }
            
            //не выводить длинные вложенные AggregateException
            if (exception is AggregateException aggregateException)
            {
                var result = string.Empty; 

                // The flag starts true and is cleared on the first pass, so a separator is added
                // before every entry except the first. Three inner exceptions give A, separator,
                // B, separator, C.
                var notFirstIteration = true;
                foreach (var aggrExceptionInnerException in aggregateException.InnerExceptions)
                {
                    if (notFirstIteration)
                    {
                        notFirstIteration = false;
                    }
                    else
                    {
                        result += "\n\r\n\r";
                    }

                    // Recursion flattens nested aggregates and applies the same rules to each
                    // leaf. An aggregate with no inner exceptions yields an empty string.
                    result += formatException(aggrExceptionInnerException); 
                }

                return result; 
            }

            // Any other exception logs its full ToString, including the stack trace and inner
            // exceptions.
            return exception.ToString();
        }
    } 
}
