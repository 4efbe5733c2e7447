/*
 * Holds a list of Intimacao items; the empty constructor leaves Intimacoes null until a caller
 * assigns it.
 */
using System.Collections.Generic;

namespace MelleRex.Models.ADVISE
{
    public class IntimacoesCollection
    {
        public List<MelleRex.Models.ADVISE.Intimacao> Intimacoes { get; set; }

        public IntimacoesCollection()
        {
        }
    }
}
