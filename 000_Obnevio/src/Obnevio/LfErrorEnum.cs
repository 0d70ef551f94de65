namespace Obnevio
{
    /// <summary>
    /// Error codes of the repository object module (reported as HRESULT 0x80040000 + code), whose
    /// names key the "Obnevio.LfError" strings. No part of the product names a code of this module,
    /// so none is defined: every code is then treated as foreign to the module.
    /// </summary>
    public enum LfErrorEnum
    {
    }
}
