/*
 * Four build modes numbered zero to three; an unset value defaults to Development.
 */
using System;
public enum BuildMode
{
    Development,
    Testing,
    Release,
    Console
}
