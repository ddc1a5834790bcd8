/*
 * Declares the error codes an FTP operation can report and the choice between ASCII and binary
 * transfer.
 */
namespace GARLAVEX.Platform.IO
{
  public enum FTPErrorCode
  {
    None,
    ConnAlreadyOpen,
    ConnNotOpen,
    SocketConnection,
    UnrecognizedResponse,
    InvalidUser,
    InvalidPassword,
    IPAddressNotFound,
    BytesSentMismatch,
    FileNotFound,
    DirectoryNotFound
  }

  public enum TransferMode
  {
    Ascii,
    Binary
  }
}
