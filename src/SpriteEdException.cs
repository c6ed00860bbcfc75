/*
 * Exception type that sprite set loading and saving raise on failure.
 */
using System;

namespace SpriteEd
{
    public class SpriteEdException : Exception
    {
        public SpriteEdException(string message) : base (message)
        {
            
        }
    }
}
