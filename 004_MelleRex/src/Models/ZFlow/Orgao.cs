/*
 * Holds one Orgao record as private fields behind pass-through properties with no logic, checks or
 * constructor. Values stay at their type defaults until they are set: the nullable ints are null,
 * the DateTimes are DateTime.MinValue, the bools are false and the strings are null.
 */
using System;

namespace MelleRex.Models.ZFlow
{
    public class Orgao
    {
        /// <summary>
        /// Nullable, so an Orgao built without an id reads as null rather than 0.
        /// </summary>
        private int? id;
        /// <summary>
        /// Non-nullable DateTimes, so an unset value reads as DateTime.MinValue and cannot be told
        /// apart from an actual minimum date.
        /// </summary>
        private DateTime dataalteracao;
        private DateTime datacadastro;
        private bool sistema;
        private bool possuiconsultainternet;
        private bool exigedigitosimagem;
        private string nome;
        private string classe;
        private string site;
        private string observacao;
        private string abreviacao;
        private int? idconversao;
        /// <summary>
        /// Declared as int? despite the str in its name, so it holds a number or null, never text.
        /// </summary>
        private int? idconversaostr;
        /// <summary>
        /// These ids are nullable, so a missing value is null instead of 0.
        /// </summary>
        private int? proprietario;
        private int? criadopor;
        private int? alteradopor;
        private int? clientesistemaid;
        private string telefone;
        private string email;
        /// <summary>
        /// Like every bool in this class, it defaults to false, so an unset flag reads as off.
        /// </summary>
        private bool consultawebservice;
        private string justica;
        private string tribunal;
        private string urlteste;
        private bool testarurl;
        private bool distribuirconsulta;
        private bool possuiconsultapush;
        private bool consultainternetpushbipbop;
        private bool consultainternetpushadvogga;
        private bool consultainternetpushdbjus;
        private bool consultaadvoggacaptchasimples;
        private bool conadvoggacaptchasimples2dias;
        private bool possuiconsultaprocesso;
        private bool consultaoabwebservice;
        /// <summary>
        /// Kept as a plain string, and no time zone lookup or check happens here.
        /// </summary>
        private string timezone;
        private string uf;
        private bool consultainternetsolucionare;
        private bool utilizarservidorconsultaservice;
        private string nomeservidorconsulta;
        private bool consultainternetadvise;
        /// <summary>
        /// A string rather than a bool, so its content is passed through as text.
        /// </summary>
        private string naoconsultardiariamente;
        /// <summary>
        /// Nullable, so null means no value was given rather than zero hours.
        /// </summary>
        private int? maximohoras;

        public int? Id { get => id; set => id = value; }
        public DateTime Dataalteracao { get => dataalteracao; set => dataalteracao = value; }
        public DateTime Datacadastro { get => datacadastro; set => datacadastro = value; }
        public bool Sistema { get => sistema; set => sistema = value; }
        public bool Possuiconsultainternet { get => possuiconsultainternet; set => possuiconsultainternet = value; }
        public bool Exigedigitosimagem { get => exigedigitosimagem; set => exigedigitosimagem = value; }
        public string Nome { get => nome; set => nome = value; }
        public string Classe { get => classe; set => classe = value; }
        public string Site { get => site; set => site = value; }
        public string Observacao { get => observacao; set => observacao = value; }
        public string Abreviacao { get => abreviacao; set => abreviacao = value; }
        public int? Idconversao { get => idconversao; set => idconversao = value; }
        public int? Idconversaostr { get => idconversaostr; set => idconversaostr = value; }
        public int? Proprietario { get => proprietario; set => proprietario = value; }
        public int? Criadopor { get => criadopor; set => criadopor = value; }
        public int? Alteradopor { get => alteradopor; set => alteradopor = value; }
        public int? Clientesistemaid { get => clientesistemaid; set => clientesistemaid = value; }
        public string Telefone { get => telefone; set => telefone = value; }
        public string Email { get => email; set => email = value; }
        public bool Consultawebservice { get => consultawebservice; set => consultawebservice = value; }
        public string Justica { get => justica; set => justica = value; }
        public string Tribunal { get => tribunal; set => tribunal = value; }
        public string Urlteste { get => urlteste; set => urlteste = value; }
        public bool Testarurl { get => testarurl; set => testarurl = value; }
        public bool Distribuirconsulta { get => distribuirconsulta; set => distribuirconsulta = value; }
        public bool Possuiconsultapush { get => possuiconsultapush; set => possuiconsultapush = value; }
        public bool Consultainternetpushbipbop { get => consultainternetpushbipbop; set => consultainternetpushbipbop = value; }
        public bool Consultainternetpushadvogga { get => consultainternetpushadvogga; set => consultainternetpushadvogga = value; }
        public bool Consultainternetpushdbjus { get => consultainternetpushdbjus; set => consultainternetpushdbjus = value; }
        public bool Consultaadvoggacaptchasimples { get => consultaadvoggacaptchasimples; set => consultaadvoggacaptchasimples = value; }
        public bool Conadvoggacaptchasimples2dias { get => conadvoggacaptchasimples2dias; set => conadvoggacaptchasimples2dias = value; }
        public bool Possuiconsultaprocesso { get => possuiconsultaprocesso; set => possuiconsultaprocesso = value; }
        public bool Consultaoabwebservice { get => consultaoabwebservice; set => consultaoabwebservice = value; }
        public string Timezone { get => timezone; set => timezone = value; }
        public string Uf { get => uf; set => uf = value; }
        public bool Consultainternetsolucionare { get => consultainternetsolucionare; set => consultainternetsolucionare = value; }
        public bool Utilizarservidorconsultaservice { get => utilizarservidorconsultaservice; set => utilizarservidorconsultaservice = value; }
        public string Nomeservidorconsulta { get => nomeservidorconsulta; set => nomeservidorconsulta = value; }
        public bool Consultainternetadvise { get => consultainternetadvise; set => consultainternetadvise = value; }
        public string Naoconsultardiariamente { get => naoconsultardiariamente; set => naoconsultardiariamente = value; }
        public int? Maximohoras { get => maximohoras; set => maximohoras = value; }
    }
}
