using System.Text;

namespace Aldania.Framework.Utilities;

/// <summary>
/// Class-list composer. Tokens keep their first-occurrence order and
/// duplicates are dropped.
/// </summary>
public static class Css
{
    /// <summary>
    /// Merge class strings into one attribute value. Tokens keep first-occurrence
    /// order and duplicates are dropped; whitespace-only segments are treated as
    /// empty. Always returns "" (never null) for an all-empty input.
    /// </summary>
    public static string Merge(params string[] classes)
    {
        if (classes.Length == 0)
        {
            return string.Empty;
        }

        // Single-entry fast path: a value without spaces is returned as is.
        if (classes.Length == 1)
        {
            return NormalizeSingle(classes[0]);
        }

        return MergeCore(classes);
    }

    /// <summary>
    /// Merge only the entries whose condition is true, in the same way as
    /// <see cref="Merge"/>.
    /// </summary>
    public static string MergeIf(params (string Class, bool When)[] conditionals)
    {
        if (conditionals.Length == 0)
        {
            return string.Empty;
        }

        // Sized for the worst case. Only the first count slots are filled, and the slice passes
        // just those.
        string[] picked = new string[conditionals.Length];
        int count = 0;
        foreach ((string value, bool when) in conditionals)
        {
            if (when)
            {
                picked[count++] = value;
            }
        }

        return count == 0 ? string.Empty : MergeCore(picked.AsSpan(0, count));
    }

    private static string NormalizeSingle(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        // Only a plain space splits tokens. A value with tabs but no spaces is returned unchanged,
        // and a value with spaces is deduplicated and its spacing normalized.
        return value.Contains(' ') ? MergeCore([value]) : value;
    }

    private static string MergeCore(ReadOnlySpan<string> classes)
    {
        // Ordinal comparison, so "Active" and "active" are kept as distinct tokens.
        var seen = new HashSet<string>(StringComparer.Ordinal);
        var result = new StringBuilder();
        var first = true;

        foreach (var value in classes)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                continue;
            }

            foreach (var range in value.AsSpan().Tokenize(' '))
            {
                // Consecutive spaces produce empty runs, and a run like "\t" is whitespace-only.
                // Neither becomes a token.
                if (range.IsEmpty || range.IsWhiteSpace())
                {
                    continue;
                }

                var token = range.ToString();
                // Later duplicates are skipped and the first position wins: Merge("a b", "b c a")
                // gives "a b c".
                if (!seen.Add(token))
                {
                    continue;
                }

                // A space goes only between tokens, so the result never has leading or trailing
                // spaces.
                if (!first)
                {
                    result.Append(' ');
                }

                result.Append(token);
                first = false;
            }
        }

        return result.ToString();
    }
}

/// <summary>
/// Allocation-free span tokenizer. Yields each run of characters between
/// separators; a run may be empty when separators are consecutive or leading.
/// </summary>
internal static class SpanExtensions
{
    public static SpanTokenEnumerator Tokenize(this ReadOnlySpan<char> span, char separator)
        => new(span, separator);

    /// <summary>
    /// A ref struct cannot live on the heap, so it cannot be stored in fields or used across an
    /// await.
    /// </summary>
    internal ref struct SpanTokenEnumerator
    {
        private ReadOnlySpan<char> _remaining;
        private readonly char _separator;
        private bool _started;

        public SpanTokenEnumerator(ReadOnlySpan<char> span, char separator)
        {
            _remaining = span;
            _separator = separator;
            Current = default;
            _started = false;
        }

        public ReadOnlySpan<char> Current { get; private set; }

        /// <summary>
        /// Returns a copy of itself, which lets foreach work directly on the tokenizer's result.
        /// </summary>
        public SpanTokenEnumerator GetEnumerator() => this;

        public bool MoveNext()
        {
            if (!_started)
            {
                _started = true;
            }

            if (_remaining.IsEmpty)
            {
                Current = default;
                return false;
            }

            // "a  b" yields "a", "", "b". A trailing separator leaves the remainder empty, so "a "
            // yields only "a".
            int index = _remaining.IndexOf(_separator);
            if (index < 0)
            {
                Current = _remaining;
                _remaining = default;
                return true;
            }

            Current = _remaining[..index];
            _remaining = _remaining[(index + 1)..];
            return true;
        }
    }
}
