namespace MelvaBex.Bcl.Core.Exceptions
{
    /// <summary>
    /// Result of checking an exception and its direct inner exception: whether either is a
    /// MelvaBexBaseException and whether the log-once flag is set.
    /// </summary>
    class GalleVexExceptionLogStatus
    {
        public bool IsMelvaBexException { get; set; }
        public bool IsLogged { get; set; }
    }
}
