/*
 * Exception carrying a numeric status and sub-code, fixed at construction and read through Code
 * and SubCode.
 */
using Microsoft.AspNetCore.Http;
using System;

public class ServerErrorException : Exception
{
    private readonly int _status;
    private readonly int _sCode;

    public ServerErrorException(int status, int sCode)
    {
        _status = status;
        _sCode = sCode;
    }
    public int Code
    {
        get { return _status; }
    }
    public int SubCode
    {
        get { return _sCode; }
    }
}
