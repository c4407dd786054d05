/*
 * Reports warnings and errors built from exceptions, from messages meant for users, or from both.
 */
using System;

namespace BrisaVo.Core.Tools
{
    public interface IErrorDialog
    {
        void Warning(string humanMessage);
        void Warning(Exception e, string humanMessage);
        void Error(Exception e, string humanMessage);
        void Error(Exception e);
        void Error(string message);
    }
}
