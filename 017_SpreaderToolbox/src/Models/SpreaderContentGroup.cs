/*
 * Exposes the identifier of the QR customs content group as an Identifiable, building a new
 * instance on every access.
 */
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Models;

public static class SpreaderContentGroup {
  public static Identifiable QrCustoms => new("qrcustoms");
}
