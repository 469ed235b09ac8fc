namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

using System.Linq;
using System.Net;
using System.Collections.Generic;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

// Tells the refusals Cloudflare answered a call with from failures that did not
// finish, by the answer status together with the documented error codes. An answer
// that carries no error codes is not classified.
internal static class CloudflareFailures
    {
    // How a documented refusal is recognised: the answer statuses stand for
    // themselves, and the generic 400 is told apart by its codes. A null code
    // matches every answer under its status; the first match wins.
    private static readonly (HttpStatusCode Status, int? Code, CloudflareRefusal Refusal)[] Table =
        {
        (HttpStatusCode.Unauthorized, null, CloudflareRefusal.AccessDenied),
        (HttpStatusCode.Forbidden, null, CloudflareRefusal.AccessDenied),
        (HttpStatusCode.NotFound, null, CloudflareRefusal.NotFound),

        (HttpStatusCode.BadRequest, 1006, CloudflareRefusal.DomainRejected),
        (HttpStatusCode.BadRequest, 1007, CloudflareRefusal.DomainRejected),
        (HttpStatusCode.BadRequest, 1008, CloudflareRefusal.DomainRejected),
        };

    // The refusal the failure makes known, or null where the call did not finish and
    // must stay retryable. A not-found answer counts only where absence is known to
    // mean something.
    public static CloudflareRefusal? Classify(HttpStatusCode status, CloudflareEnvelopeWire? envelope, bool absenceIsKnown)
        {
        // Without error codes nothing is classified, not even a 401 or 404, so the failure stays
        // retryable.
        var codes = CodesOf(envelope);
        if (codes is null)
            {
            return null;
            }

        // Any code in the answer can match a rule, not only the first. A 400 carrying none of
        // 1006, 1007 or 1008 matches nothing and gives null.
        CloudflareRefusal? refusal = Table
            .Where(rule => rule.Status == status && (rule.Code is null || codes.Contains(rule.Code.Value)))
            .Select(rule => (CloudflareRefusal?)rule.Refusal)
            .FirstOrDefault();
        // A 404 where absence is not known is returned as null, so the call stays retryable
        // instead of being reported as not found.
        return refusal == CloudflareRefusal.NotFound && !absenceIsKnown ? null : refusal;
        }

    private static List<int>? CodesOf(CloudflareEnvelopeWire? envelope)
        {
        // Only a failed envelope with an error list yields codes. A missing envelope, a success
        // flag or a null list gives null.
        if (envelope is not { Success: false, Errors: not null })
            {
            return null;
            }

        // Errors without a code are dropped. If none remain, the answer counts as carrying no
        // codes.
        var codes = envelope.Errors
            .OfType<CloudflareErrorWire>()
            .Select(error => error.Code)
            .OfType<int>()
            .ToList();
        return codes.Count == 0 ? null : codes;
        }
    }
