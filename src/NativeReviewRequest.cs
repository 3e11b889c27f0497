/*
 * RequestReview is a static entry point with an empty body, so calling it does nothing.
 */
using UnityEngine;

public class NativeReviewRequest
{
    public static void RequestReview()
    {
    }
}
