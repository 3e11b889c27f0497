using UnityEngine;

public static class RandomChance
{
    /// <summary>
    /// Draws an index with a chance in proportion to its weight. Only the first n weights take
    /// part; n of 0, or n beyond the array, uses all of them.
    /// </summary>
    public static int Choose(float[] weights, int n)
    {
        int count = weights.Length;
        if (n > 0 && n < weights.Length)
            count = n;

        float total = 0f;
        for (int i = 0; i < count; i++)
        {
            total += weights[i];
        }

        float point = Random.value * total;
        for (int i = 0; i < count; i++)
        {
            if (point < weights[i])
                return i;

            point -= weights[i];
        }

        // Random.value can be 1, which puts the point on the total: the last index with weight
        // takes it. With every weight 0 the result is 0.
        for (int i = count - 1; i > 0; i--)
        {
            if (weights[i] > 0f)
                return i;
        }

        return 0;
    }
}
