/*
 * Exception type for serialization errors, whose three constructors pass their arguments to
 * Exception.
 */
using System;

namespace DRAVATRO.Serialization
{
  public class DravatroSerializationException : Exception
  {
    public DravatroSerializationException() : base() { }
    public DravatroSerializationException(string aMessage) : base(aMessage) { }
    public DravatroSerializationException(string aMessage, Exception aInnerException) : base(aMessage, aInnerException) { }
  }
}
