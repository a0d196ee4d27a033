/*
 * Chainable LINQ filters over special order requests, evaluated lazily when the result is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Business.SpecialOrder {

    public static class SpecialOrderRequestQuery {

        public static IEnumerable<SpecialOrderRequest> FilterItems(this IEnumerable<SpecialOrderRequest> requests) {
            // Keeps each request whose type is not "Recipe" in any letter case; a null type is
            // kept, because string.Equals returns false for it.
            return requests.Where( req => !string.Equals(req.RequestType, "Recipe", StringComparison.OrdinalIgnoreCase) );
        }

        public static IEnumerable<SpecialOrderRequest> FilterAccomplished(this IEnumerable<SpecialOrderRequest> requests) {
            return requests.Where( req => req.IsAccomplished );
        }

    }
}
