namespace Cobalt.Infrastructure.Logging
{
  //-------------------------------------------------------------------------
  /// <summary>
  /// Each microservice endpoint can indicate its current status
  /// through a response header.
  ///
  /// Undefined is used when none was set.
  ///
  /// Note that the associated enum value is logged so do not
  /// re-arrange the order.
  ///</summary>
  //-------------------------------------------------------------------------
  public enum EndpointStatus
  {
    /// <summary>
    /// These numeric values are written to logs, so inserting or reordering members changes what
    /// existing readers decode.
    /// </summary>
    UnderDevelopment = 0,
    UnderReview = 1,
    Released = 2,
    Versioned = 3,
    Deprecated = 4,
    Retired = 5,
    /// <summary>
    /// This member is the initial value in the vertical context until a status is read from the
    /// request values.
    /// </summary>
    Undefined = 6
  }
}
