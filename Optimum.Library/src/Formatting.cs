using System;

namespace Optimum.Library
{
  /// <summary>
  /// Arguments as a plain method for the files that import it with "using static"; the
  /// extension method of the same name cannot be called that way.
  /// </summary>
  public static class Formatting
  {
    public static String Arguments(String format, params Object[] args)
    {
      return format.Arguments(args);
    }
  }
}
