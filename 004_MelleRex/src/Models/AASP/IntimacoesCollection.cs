/*
 * Wraps a list of AASP publications under one property.
 */
using System.Collections.Generic;

namespace MelleRex.Models.AASP
{
    public class IntimacoesCollection
    {
        public List<Intimacao> Intimacoes { get; set; }
    }
}
