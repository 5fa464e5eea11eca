/*
 * Turns a FilterAndSearchDto into a map from query parameter name to value. ToDictionary passes
 * each of the eight fields, with its QueryParameterType, to AppendFilterData. That method skips
 * nulls and takes the key from the TextAttribute on the enum member. UriHelper turns the resulting
 * map into a query string.
 */
using System.Collections.Generic;
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Shared
{
    internal static class FilterAndSearchExtensions
    {
        internal static IDictionary<string, string> ToDictionary(this FilterAndSearchDto dto)
        {
            var data = new Dictionary<string, string>();

            AppendFilterData(data, QueryParameterType.OrderBy, dto.OrderBy);
            AppendFilterData(data, QueryParameterType.Search, dto.Search);
            AppendFilterData(data, QueryParameterType.SearchBy, dto.SearchBy);
            AppendFilterData(data, QueryParameterType.Filter, dto.Filter);
            AppendFilterData(data, QueryParameterType.StartIndex, dto.StartIndex);
            AppendFilterData(data, QueryParameterType.PageIndex, dto.PageIndex);
            AppendFilterData(data, QueryParameterType.ItemsPerPage, dto.ItemsPerPage);
            AppendFilterData(data, QueryParameterType.Expand, dto.Expand);

            return data;
        }

        private static void AppendFilterData(this Dictionary<string, string> dictionary, QueryParameterType parameterType, string parameterValue)
        {
            // Only null is skipped, so an empty string still yields a parameter with an empty
            // value.
            if (parameterValue != null)
            {
                dictionary.Add(Shared.Utilities.GetAttribute<TextAttribute>(parameterType).Text, parameterValue);
            }
        }

    }
}
