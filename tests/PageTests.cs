/*
 * End-to-end tests that drive the employee page over HTTP through the shared Site fixture. They
 * post forms the way a browser does, then check the alert text, the rendered grids and the
 * database rows read back with sqlite3. One server and database serve every test in the class and
 * are not reset between tests. Contract tests therefore add their own rows to delete, skill tests
 * empty their tables with Seed, and warning tests compare snapshots taken before and after.
 */
using Xunit;

public class PageTests : IClassFixture<Site>
{
    /// <summary>
    /// The employee's two contract rows present when the page first loads; the tests expect both to
    /// remain.
    /// </summary>
    const string First = "ec000000-0000-0000-0000-000000000001";
    const string Second = "ec000000-0000-0000-0000-000000000002";
    /// <summary>
    /// A catalogue contract id, used as the new contract in updates and in the rows the tests
    /// insert.
    /// </summary>
    const string OtherContract = "c1000000-0000-0000-0000-000000000001";
    /// <summary>
    /// Alerts read "title: message"; these three are shared by the contract and skill sections.
    /// </summary>
    const string ChooseLineToEdit = "Warning: Tem de escolher uma linha para editar.";
    const string OnlyOneToUpdate = "Warning: Só pode selecionar um registo para atualizar.";
    const string ChooseLineToDelete = "Warning: Tem de escolher uma linha para apagar.";
    /// <summary>
    /// How the audit text begins in each language, in the PT, EN, FR, ES order of the columns that
    /// Audits selects.
    /// </summary>
    static readonly string[] Users = { "O utilizador admin ", "User admin ", "L'utilisateur admin ", "El usuario admin " };

    // A competence or operational-skill section: the suffix of its controls' names, its date editor,
    // its table, its catalogue's ids (prefix + "1", "2") and names, and its names in the alerts.
    public record Kind(string Date, string Table, string IdPrefix, string[] Names, string One, string Many);

    /// <summary>
    /// Keyed by the suffix of the section's control names, so "ASPxComboBox" + key names its combo
    /// box.
    /// </summary>
    static readonly Dictionary<string, Kind> Kinds = new()
    {
        ["Skills"] = new("ASPxDateEditExpDate2", "EmployeeSkill", "51000000-0000-0000-0000-00000000000",
            new[] { "Primeiros socorros", "Soldadura" }, "Competência", "Competências"),
        ["OpReq"] = new("ASPxDateEditExpDateOp", "EmployeeOperationalSkill", "0b000000-0000-0000-0000-00000000000",
            new[] { "Empilhador", "Trabalho em altura" }, "Competência operacional", "Competências operacionais"),
    };

    readonly Site site;

    public PageTests(Site site) => this.site = site;

    [Fact]
    public void PageShowsContractsAndCatalogues()
    {
        var page = site.Get();
        Assert.Contains("<meta charset=\"utf-8\"", page);
        // Grid rows carry their key as the checkbox value, so finding both ids there proves both
        // rows rendered.
        Assert.Contains($"value=\"{First}\"", Site.Grid(page, "ASPxGridViewContract"));
        Assert.Contains($"value=\"{Second}\"", Site.Grid(page, "ASPxGridViewContract"));
        foreach (var name in new[] { "Sem termo", "Termo certo", "Primeiros socorros", "Soldadura", "Empilhador", "Trabalho em altura" })
        {
            Assert.Contains($">{name}</option>", page);
        }
    }

    [Fact]
    public void UpdateContractSavesContractAndDates()
    {
        // Dates are typed as day/month/year: the stored row below reads 01/02/2025 as 1 February.
        var answer = site.Post(site.Get(), ("ASPxGridViewContract", First), ("ASPxComboBoxContracts", OtherContract),
            ("ASPxDateEditAdmiDate", "01/02/2025"), ("ASPxDateEditDemiDate", "28/02/2025"), ("ASPxButtonUpdateContract", "Atualizar"));
        Assert.Equal("Success: Atualizado com sucesso: Contrato.", Site.Alert(answer));
        var row = Site.Sql($"SELECT idContract, startDate, endDate, updatedAt FROM EmployeeContract WHERE idEmployeeContract = '{First}'").Split('|');
        // The end is stored as the last tick of 28 February, the value SharedUtils.GetEndDay
        // gives; updatedAt is left out of this comparison and checked below.
        Assert.Equal(new[] { OtherContract, "2025-02-01 00:00:00", "2025-02-28 23:59:59.9999999" }, row[..3]);
        Assert.True(DateTime.Now - DateTime.Parse(row[3]) < TimeSpan.FromMinutes(5));
        // Both the answer and a fresh GET show the change; the grid prints dates to the second, so
        // the stored end shows as 23:59:59.
        foreach (var page in new[] { answer, site.Get() })
        {
            Assert.Contains($"{First}</td><td>{OtherContract}</td><td>01/02/2025 00:00:00</td><td>28/02/2025 23:59:59</td>", Site.Grid(page, "ASPxGridViewContract"));
        }
    }

    [Fact]
    public void DeleteContractsRemovesTickedRows()
    {
        var ids = new[] { Guid.NewGuid().ToString(), Guid.NewGuid().ToString() };
        // Two extra rows, so the delete leaves First and Second for the other tests; values follow
        // the table's column order.
        Site.Sql(String.Join(";", ids.Select(id => $"INSERT INTO EmployeeContract VALUES ('{id}', '{Site.Employee}', '{OtherContract}', '2020-01-01', '2020-12-31', '2020-01-01')")));
        // Repeating a grid's name posts one ticked checkbox per value.
        var answer = site.Post(site.Get(), ("ASPxGridViewContract", ids[0]), ("ASPxGridViewContract", ids[1]), ("ASPxButtonDeleteContract", "Apagar"));
        Assert.Equal("Success: Apagado com sucesso: Contrato.", Site.Alert(answer));
        Assert.Equal("0", Site.Sql($"SELECT COUNT(*) FROM EmployeeContract WHERE idEmployeeContract IN ('{ids[0]}', '{ids[1]}')"));
        var grid = Site.Grid(answer, "ASPxGridViewContract");
        Assert.DoesNotContain(ids[0], grid);
        Assert.DoesNotContain(ids[1], grid);
        Assert.Contains(First, grid);
    }

    [Fact]
    public void ContractWarningsSaveNothing()
    {
        var before = Site.Sql("SELECT * FROM EmployeeContract ORDER BY 1");
        var contract = ("ASPxComboBoxContracts", OtherContract);
        var update = ("ASPxButtonUpdateContract", "Atualizar");
        // In turn: no row ticked, two rows ticked, an end before its start, no contract chosen,
        // and a delete with nothing ticked.
        AssertWarnings(
            (ChooseLineToEdit, new[] { contract, update }),
            (OnlyOneToUpdate, new[] { ("ASPxGridViewContract", First), ("ASPxGridViewContract", Second), contract, update }),
            ("Warning: A data de fim não pode ser anterior à data de início.",
                new[] { ("ASPxGridViewContract", First), contract, ("ASPxDateEditAdmiDate", "02/01/2025"), ("ASPxDateEditDemiDate", "01/01/2025"), update }),
            ("Warning: Tem de escolher um contrato.", new[] { ("ASPxGridViewContract", First), update }),
            (ChooseLineToDelete, new[] { ("ASPxButtonDeleteContract", "Apagar") }));
        Assert.Equal(before, Site.Sql("SELECT * FROM EmployeeContract ORDER BY 1"));
    }

    [Theory, InlineData("Skills"), InlineData("OpReq")]
    public void AddSavesRowAndAudit(string name)
    {
        var kind = Kinds[name];
        // Empties the table and the audits, so the single-row and single-audit checks below see
        // only this add.
        Seed(kind, 0);
        var answer = site.Post(site.Get(), ("ASPxComboBox" + name, kind.IdPrefix + "2"), (kind.Date, "31/12/2027"), ("ASPxButtonNew" + name, "Adicionar"));
        Assert.Equal($"Success: Adicionado com sucesso: {kind.Many}.", Site.Alert(answer));
        Assert.Contains($"<td>{kind.Names[1]}</td><td>31/12/2027 00:00:00</td>", Site.Grid(answer, "ASPxGridView" + name));
        // EndsWith skips the first column, which holds a fresh GUID made by the insert.
        Assert.EndsWith($"|{Site.Employee}|{kind.IdPrefix}2|2027-12-31 00:00:00", Site.Sql($"SELECT * FROM {kind.Table}"));
        AssertAudit(Assert.Single(Audits("5")), $"{kind.Names[1]} ; 31/12/2027");
    }

    [Theory, InlineData("Skills"), InlineData("OpReq")]
    public void UpdateSavesRowAndAuditsChangedFields(string name)
    {
        var kind = Kinds[name];
        // The seeded row holds item 1 dated 31/12/2027, so this first update changes only the
        // item.
        var id = Seed(kind, 1)[0];
        var answer = Update(name, id, "2", "31/12/2027");
        Assert.Equal($"Success: Atualizado com sucesso: {kind.Many}.", Site.Alert(answer));
        Assert.Contains($"<td>{kind.Names[1]}</td><td>31/12/2027 00:00:00</td>", Site.Grid(answer, "ASPxGridView" + name));
        // This second update changes only the date and keeps item 2.
        Update(name, id, "2", "01/06/2028");
        Assert.Equal($"{id}|{Site.Employee}|{kind.IdPrefix}2|2028-06-01 00:00:00", Site.Sql($"SELECT * FROM {kind.Table}"));
        var audits = Audits("7");
        Assert.Equal(2, audits.Length);
        var (from, to) = (kind.Names[0], kind.Names[1]);
        // The first audit names only the item change, from the old name to the new one, with no
        // date.
        AssertAudit(audits[0], $"de {from} para {to}; ", $"from {from} to {to}; ", $"de {from} à {to} ; ", $"de {from} a {to}; ");
        Assert.DoesNotContain("2027", audits[0]);
        AssertAudit(audits[1], "de 31/12/2027 para 01/06/2028; ", "from 31/12/2027 to 01/06/2028; ", "de 31/12/2027 à 01/06/2028 ; ", "de 31/12/2027 a 01/06/2028; ");
        Assert.DoesNotContain(to, audits[1]);
    }

    [Theory, InlineData("Skills"), InlineData("OpReq")]
    public void DeleteRemovesRowsWithAnAuditEach(string name)
    {
        var kind = Kinds[name];
        var ids = Seed(kind, 2);
        var answer = site.Post(site.Get(), ("ASPxGridView" + name, ids[0]), ("ASPxGridView" + name, ids[1]), ("ASPxButtonDelete" + name, "Apagar"));
        Assert.Equal($"Success: Apagado com sucesso: {kind.Many}.", Site.Alert(answer));
        Assert.Equal("0", Site.Sql($"SELECT COUNT(*) FROM {kind.Table}"));
        // With no rows left, the grid renders no cells at all.
        Assert.DoesNotContain("<td>", Site.Grid(answer, "ASPxGridView" + name));
        // One audit per deleted row, in the order they were written, each naming its row's item.
        var audits = Audits("8");
        Assert.Equal(2, audits.Length);
        AssertAudit(audits[0], kind.Names[0]);
        AssertAudit(audits[1], kind.Names[1]);
    }

    [Theory, InlineData("Skills"), InlineData("OpReq")]
    public void WarningsSaveNothing(string name)
    {
        var kind = Kinds[name];
        var ids = Seed(kind, 2);
        // A snapshot of the section's rows and of the audit count, compared at the end.
        var before = Site.Sql($"SELECT * FROM {kind.Table} ORDER BY 1; SELECT COUNT(*) FROM SystemAudit");
        var required = $"Warning: Campos obrigatórios: {kind.One}";
        var item = ("ASPxComboBox" + name, kind.IdPrefix + "1");
        var update = ("ASPxButtonUpdate" + name, "Atualizar");
        // In turn: an add with a date but no item, an update with no row ticked, an update with
        // two rows ticked, an update with a row but no item, and a delete with nothing ticked.
        AssertWarnings(
            (required, new[] { (kind.Date, "31/12/2027"), ("ASPxButtonNew" + name, "Adicionar") }),
            (ChooseLineToEdit, new[] { item, update }),
            (OnlyOneToUpdate, new[] { ("ASPxGridView" + name, ids[0]), ("ASPxGridView" + name, ids[1]), item, update }),
            (required, new[] { ("ASPxGridView" + name, ids[0]), update }),
            (ChooseLineToDelete, new[] { ("ASPxButtonDelete" + name, "Apagar") }));
        Assert.Equal(before, Site.Sql($"SELECT * FROM {kind.Table} ORDER BY 1; SELECT COUNT(*) FROM SystemAudit"));
    }

    void AssertWarnings(params (string Alert, (string, string)[] Fields)[] cases)
    {
        // Every case posts back this same first page, so each starts from the same hidden form
        // state and none depends on the one before.
        var page = site.Get();
        foreach (var (alert, fields) in cases)
        {
            Assert.Equal(alert, Site.Alert(site.Post(page, fields)));
        }
    }

    /// <summary>
    /// Fetches a fresh page first, so the posted hidden fields match the current rows.
    /// </summary>
    string Update(string name, string id, string item, string date) =>
        site.Post(site.Get(), ("ASPxGridView" + name, id), ("ASPxComboBox" + name, Kinds[name].IdPrefix + item), (Kinds[name].Date, date), ("ASPxButtonUpdate" + name, "Atualizar"));

    // Empties the section's table and the audits, then gives the employee `count` rows, one per catalogue item.
    static string[] Seed(Kind kind, int count)
    {
        // Fresh ids on each call, returned in item order: ids[0] holds item 1 and ids[1] holds
        // item 2.
        var ids = Enumerable.Range(1, count).Select(_ => Guid.NewGuid().ToString()).ToArray();
        Site.Sql($"DELETE FROM {kind.Table}; DELETE FROM SystemAudit; " + String.Join("", ids.Select((id, i) =>
            $"INSERT INTO {kind.Table} VALUES ('{id}', '{Site.Employee}', '{kind.IdPrefix}{i + 1}', '2027-12-31 00:00:00');")));
        return ids;
    }

    /// <summary>
    /// Picks one event by the last character of its id; rows come one per line in createdAt order,
    /// and no match gives an empty array.
    /// </summary>
    static string[] Audits(string lastDigit) =>
        Site.Sql($"SELECT textPT, textEN, textFR, textES, idUser, origin FROM SystemAudit WHERE idSystemEvent = '4a6e396f-1d89-4f5d-b315-097aa408b85{lastDigit}' ORDER BY createdAt")
            .Split('\n', StringSplitOptions.RemoveEmptyEntries);

    // One audit row: the texts in PT, EN, FR and ES name the signed-in user and end with the given
    // endings (one for all languages, or one each); the user's id and the origin follow.
    static void AssertAudit(string row, params string[] endings)
    {
        var columns = row.Split('|');
        for (var i = 0; i < 4; i++)
        {
            Assert.StartsWith(Users[i], columns[i]);
            // i % endings.Length reuses a single ending for all four languages: with one ending
            // every index maps to 0, and with four each language gets its own.
            Assert.EndsWith(endings[i % endings.Length], columns[i]);
        }
        // columns[4..] holds the user id and the origin, the same in every audit.
        Assert.Equal(new[] { "9d2c1b7e-0f3a-4c55-8e21-6b4f0a1d2c30", "Portal" }, columns[4..]);
    }
}
