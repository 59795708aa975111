/*
 * Requests account creation for a TcVkn and Title, with template items whose outcome is written
 * into Result.
 */
using System.Collections.Generic;

namespace NorraRen.SMM.Connector.Model
{
    public class CompanyCreateAccountModel
    {
        public string? TcVkn { get; set; }
        public string? Title { get; set; }
        public List<CompanyCreateAccountItemModel> Values { get; set; }
    }
    public class CompanyCreateAccountItemModel
    {
        public string? Template { get; set; }
        public int ValueLength { get; set; }
        public string? Result { get; set; }
        /// <summary>
        /// IsSuccess is computed rather than stored: it is true only when Result is neither null
        /// nor empty, so a blank string counts as failure.
        /// </summary>
        public bool IsSuccess => !string.IsNullOrEmpty(Result);
    }
}
