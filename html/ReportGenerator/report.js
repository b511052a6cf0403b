// Report of the financial analysis. window.external is ReportScriptingContext (GALRIRIX.FA.Interop): the report JSON
// (FAReport.GetJsonForTemplate) comes from GetContentForMainReport; the page lays it out as an HTML
// document that Word opens, draws the charts on canvases and hands them over with pushDiagrammArray
// (Preconstuctor swaps each <img data-src="NAME.png" src="..." /> for the saved picture), then asks
// GenerateMainReport to save the report and the annotation. ES5 only: the host is Internet Explorer.
var ext = window.external;

var NAMES = {
    1110: 'Нематериальные активы', 1120: 'Результаты исследований и разработок',
    1130: 'Нематериальные поисковые активы', 1140: 'Материальные поисковые активы', 1150: 'Основные средства',
    1160: 'Доходные вложения в материальные ценности', 1170: 'Финансовые вложения',
    1180: 'Отложенные налоговые активы', 1190: 'Прочие внеоборотные активы', 1100: 'Итого по разделу I',
    1210: 'Запасы', 1220: 'Налог на добавленную стоимость по приобретенным ценностям',
    1230: 'Дебиторская задолженность', 1240: 'Финансовые вложения (за исключением денежных эквивалентов)',
    1250: 'Денежные средства и денежные эквиваленты', 1260: 'Прочие оборотные активы', 1200: 'Итого по разделу II',
    1600: 'БАЛАНС', 1310: 'Уставный капитал (складочный капитал, уставный фонд, вклады товарищей)',
    1320: 'Собственные акции, выкупленные у акционеров', 1340: 'Переоценка внеоборотных активов',
    1350: 'Добавочный капитал (без переоценки)', 1360: 'Резервный капитал',
    1370: 'Нераспределенная прибыль (непокрытый убыток)', 1300: 'Итого по разделу III',
    1410: 'Заемные средства', 1420: 'Отложенные налоговые обязательства', 1430: 'Оценочные обязательства',
    1450: 'Прочие обязательства', 1400: 'Итого по разделу IV', 1510: 'Заемные средства',
    1520: 'Кредиторская задолженность', 1530: 'Доходы будущих периодов', 1540: 'Оценочные обязательства',
    1550: 'Прочие обязательства', 1500: 'Итого по разделу V', 1700: 'БАЛАНС',
    2110: 'Выручка', 2120: 'Себестоимость продаж', 2100: 'Валовая прибыль (убыток)', 2210: 'Коммерческие расходы',
    2220: 'Управленческие расходы', 2200: 'Прибыль (убыток) от продаж',
    2310: 'Доходы от участия в других организациях', 2320: 'Проценты к получению', 2330: 'Проценты к уплате',
    2340: 'Прочие доходы', 2350: 'Прочие расходы', 2300: 'Прибыль (убыток) до налогообложения',
    2410: 'Текущий налог на прибыль', 2421: 'в т.ч. постоянные налоговые обязательства (активы)',
    2430: 'Изменение отложенных налоговых обязательств', 2450: 'Изменение отложенных налоговых активов',
    2460: 'Прочее', 2400: 'Чистая прибыль (убыток)'
};
var NAMES_SIMPLIFIED = {
    1150: 'Материальные внеоборотные активы', 1110: 'Нематериальные, финансовые и другие внеоборотные активы',
    1230: 'Финансовые и другие оборотные активы', 1300: 'Капитал и резервы', 1410: 'Долгосрочные заемные средства',
    1450: 'Другие долгосрочные обязательства', 1510: 'Краткосрочные заемные средства',
    1550: 'Другие краткосрочные обязательства', 2120: 'Расходы по обычной деятельности',
    2410: 'Налоги на прибыль (доходы)'
};
// Lines of the forms in their order; a string is a section row.
var LINES = {
    assets: ['I. Внеоборотные активы', 1110, 1120, 1130, 1140, 1150, 1160, 1170, 1180, 1190, 1100,
        'II. Оборотные активы', 1210, 1220, 1230, 1240, 1250, 1260, 1200, 1600],
    liabilities: ['III. Капитал и резервы', 1310, 1320, 1340, 1350, 1360, 1370, 1300,
        'IV. Долгосрочные обязательства', 1410, 1420, 1430, 1450, 1400,
        'V. Краткосрочные обязательства', 1510, 1520, 1530, 1540, 1550, 1500, 1700],
    results: [2110, 2120, 2100, 2210, 2220, 2200, 2310, 2320, 2330, 2340, 2350, 2300, 2410, 2421, 2430, 2450, 2460, 2400]
};
var LINES_SIMPLIFIED = {
    assets: [1150, 1110, 1210, 1250, 1230, 1600],
    liabilities: [1300, 1410, 1450, 1510, 1520, 1550, 1700],
    results: [2110, 2120, 2330, 2340, 2350, 2410, 2400]
};
// Ratios (keys of PureParameters) with their names and formula pictures (ImageUtils.GetFormulasImages).
var RATIOS = [
    ['КАбЛ', 'Коэффициент абсолютной ликвидности', 'formula-kabl'],
    ['КТЛ', 'Коэффициент текущей ликвидности', 'formula-ktl'],
    ['ПООДеА', 'Показатель обеспеченности обязательств должника его активами', 'formula-poodea'],
    ['СПпТО', 'Степень платежеспособности по текущим обязательствам', 'formula-spto'],
    ['КА', 'Коэффициент автономии (финансовой независимости)', 'formula-ka'],
    ['КОСОС', 'Коэффициент обеспеченности собственными оборотными средствами', 'formula-kosos'],
    ['ДПКЗвП', 'Доля просроченной кредиторской задолженности в пассивах', 'formula-dpkzp-'],
    ['ПОДЗкСА', 'Показатель отношения дебиторской задолженности к совокупным активам', 'formula-podzksa-'],
    ['РА', 'Рентабельность активов', 'formula-ra'],
    ['НЧП', 'Норма чистой прибыли', 'formula-ncp']
];
var INDICATORS = [
    ['СА', 'Совокупные активы'], ['СВА', 'Скорректированные внеоборотные активы'], ['ОА', 'Оборотные активы'],
    ['ДЗ', 'Дебиторская задолженность'], ['ЛА', 'Ликвидные активы'], ['НЛОА', 'Наиболее ликвидные оборотные активы'],
    ['СС', 'Собственные средства'], ['ОД', 'Обязательства должника'], ['ДОД', 'Долгосрочные обязательства должника'],
    ['ТОД', 'Текущие обязательства должника'], ['ВН', 'Выручка нетто'], ['ВВ', 'Валовая выручка'],
    ['СВ', 'Среднемесячная выручка'], ['ЧП', 'Чистая прибыль']
];
var GOALS = [
    ['Output1', 'О возможности (невозможности) восстановления платежеспособности должника'],
    ['Output2', 'О целесообразности введения соответствующей процедуры банкротства'],
    ['Output3', 'О возможности (невозможности) покрытия судебных расходов и расходов на выплату вознаграждения']
];
var STYLE = 'body{font-family:"Times New Roman";font-size:12pt}' +
    'table{border-collapse:collapse;margin:6pt 0}td,th{border:1px solid #000;padding:2pt 4pt;font-size:10pt}' +
    'h1{font-size:16pt}h2{font-size:13pt}.num{text-align:right}.total{font-weight:bold}.title{font-size:16pt;font-weight:bold;text-align:center}';

function esc(s) {
    return String(s === null || s === undefined ? '' : s).replace(/&/g, '&amp;').replace(/</g, '&lt;')
        .replace(/>/g, '&gt;').replace(/"/g, '&quot;').replace(/\n/g, '<br>');
}

// 1234567.891 -> "1 234 567,89"
function fmt(v, digits) {
    if (v === null || v === undefined || v === '' || isNaN(Number(v))) return '';
    var parts = Math.abs(Number(v)).toFixed(digits === undefined ? 2 : digits).split('.');
    var whole = parts[0].replace(/\B(?=(\d{3})+(?!\d))/g, ' ');
    return (Number(v) < 0 ? '-' : '') + whole + (parts[1] ? ',' + parts[1] : '');
}

// JavaScriptSerializer writes dates as "/Date(ms)/".
function fmtDate(v) {
    var m = /Date\((-?\d+)/.exec(String(v));
    if (!m) return String(v);
    var d = new Date(Number(m[1]));
    return (d.getDate() < 10 ? '0' : '') + d.getDate() + '.' + (d.getMonth() < 9 ? '0' : '') + (d.getMonth() + 1) + '.' + d.getFullYear();
}

function parseList(json) {
    if (!json) return [];
    var v = JSON.parse(json);
    return v instanceof Array ? v : [];
}

function img(name) {
    return '<img data-src="' + name + '.png" src="' + name + '.png" />';
}

function infoTable(rows) {
    var h = '<table>';
    for (var i = 0; i < rows.length; i++) {
        if (rows[i][1]) h += '<tr><td>' + esc(rows[i][0]) + '</td><td>' + esc(rows[i][1]) + '</td></tr>';
    }
    return h + '</table>';
}

// rows: [{name, values:[...], total}] against column labels; split into tables of at most maxCols periods.
function periodTables(firstHeader, labels, rows, maxCols, deflection, digits) {
    var h = '', step = maxCols > 0 ? maxCols : labels.length || 1;
    for (var from = 0; from < labels.length; from += step) {
        var to = Math.min(labels.length, from + step);
        h += '<table><tr><th>' + esc(firstHeader) + '</th>';
        for (var c = from; c < to; c++) h += '<th>' + esc(labels[c]) + '</th>';
        if (deflection) h += '<th>Изменение</th>';
        h += '</tr>';
        for (var r = 0; r < rows.length; r++) {
            var row = rows[r];
            if (!row.values) {
                h += '<tr><td colspan="' + (to - from + 1 + (deflection ? 1 : 0)) + '" class="total">' + esc(row.name) + '</td></tr>';
                continue;
            }
            h += '<tr' + (row.total ? ' class="total"' : '') + '><td>' + esc(row.name) + '</td>';
            for (c = from; c < to; c++) h += '<td class="num">' + fmt(row.values[c], digits) + '</td>';
            if (deflection) {
                var a = row.values[from], b = row.values[to - 1];
                h += '<td class="num">' + (a === undefined || b === undefined ? '' : fmt(b - a, digits)) + '</td>';
            }
            h += '</tr>';
        }
        h += '</table>';
    }
    return h;
}

// Draws a line chart and returns it as a PNG data URL (null where the browser has no canvas).
function drawChart(title, labels, series, width, height) {
    var canvas = document.createElement('canvas');
    if (!canvas.getContext) return null;
    canvas.width = width;
    canvas.height = height;
    var g = canvas.getContext('2d'), left = 80, right = 40, top = 30, bottom = 45;
    var colors = ['#1f5fa8', '#c0392b', '#27ae60'], min = null, max = null, i, j, v;
    for (i = 0; i < series.length; i++) {
        for (j = 0; j < series[i].values.length; j++) {
            v = series[i].values[j];
            if (v === null || isNaN(v)) continue;
            min = min === null || v < min ? v : min;
            max = max === null || v > max ? v : max;
        }
    }
    if (min === null) { min = 0; max = 1; }
    if (min > 0) min = 0;
    if (max === min) max = min + 1;
    var plotW = width - left - right, plotH = height - top - bottom;
    function x(k) { return left + (labels.length > 1 ? k * plotW / (labels.length - 1) : plotW / 2); }
    function y(val) { return top + plotH - (val - min) * plotH / (max - min); }
    g.fillStyle = '#fff';
    g.fillRect(0, 0, width, height);
    g.font = '11px Arial';
    g.fillStyle = '#000';
    g.textAlign = 'center';
    g.fillText(title, width / 2, 15);
    g.strokeStyle = '#ccc';
    g.lineWidth = 1;
    g.textAlign = 'right';
    for (i = 0; i <= 4; i++) {
        v = min + (max - min) * i / 4;
        g.beginPath();
        g.moveTo(left, y(v));
        g.lineTo(width - right, y(v));
        g.stroke();
        g.fillText(fmt(v, 2), left - 5, y(v) + 4);
    }
    g.textAlign = 'center';
    var every = Math.ceil(labels.length / 8);
    for (i = 0; i < labels.length; i += every) g.fillText(labels[i], x(i), height - bottom + 15);
    for (i = 0; i < series.length; i++) {
        g.strokeStyle = g.fillStyle = colors[i % colors.length];
        g.lineWidth = series[i].width || 2;
        g.beginPath();
        var started = false;
        for (j = 0; j < series[i].values.length; j++) {
            v = series[i].values[j];
            if (v === null || isNaN(v)) continue;
            if (started) g.lineTo(x(j), y(v)); else g.moveTo(x(j), y(v));
            started = true;
        }
        g.stroke();
        if (series.length > 1) {
            g.fillRect(left + i * 200, height - 15, 20, 3);
            g.textAlign = 'left';
            g.fillText(series[i].name, left + i * 200 + 25, height - 10);
        }
    }
    return canvas.toDataURL('image/png');
}

function buildReport(data) {
    var charts = [];
    var options = data.Options || {};
    var simplified = !!options.IsSimplified;
    var units = options.Units || '';
    var balanceOpt = options.TableOfBalance || {}, indicatorOpt = options.TableOfIndicators || {};
    var deflection = !!options.ShowColumnWithDeflectionBetweenPeriods;
    var debtor = data.Insolvent || {};

    function chart(title, labels, series) {
        var url = drawChart(title, labels, series, 600, 300);
        if (!url) return '';
        var name = 'chart' + (charts.length + 1);
        charts.push({ Data: url, Name: name, Width: 600, Height: 300 });
        return '<p>' + img(name) + '</p>';
    }

    // Balance and result tables: one column per period.
    var balances = data.PrimaryBalances || [];
    var dates = [], byCode = [];
    for (var p = 0; p < balances.length; p++) {
        dates.push(balances[p].Date);
        var accounts = {};
        var list = balances[p].Accounts || [];
        for (var a = 0; a < list.length; a++) accounts[list[a].Code] = list[a].Value;
        byCode.push(accounts);
    }
    function formRows(codes) {
        var rows = [];
        for (var i = 0; i < codes.length; i++) {
            var code = codes[i];
            if (typeof code === 'string') { rows.push({ name: code }); continue; }
            var values = [];
            for (var k = 0; k < byCode.length; k++) values.push(byCode[k][code]);
            rows.push({
                name: ((simplified && NAMES_SIMPLIFIED[code]) || NAMES[code]) + ' (' + code + ')',
                values: values, total: code % 100 === 0
            });
        }
        return rows;
    }
    var lines = simplified ? LINES_SIMPLIFIED : LINES;
    var maxBalance = balanceOpt.MaxCountPeriodsHorizontal, maxIndicators = indicatorOpt.MaxCountPeriodsHorizontal;

    var h = '<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>Финансовый анализ</title>' +
        '<style>' + STYLE + '</style></head><body>';
    h += '<p class="title">Финансовый анализ<br>' + esc(debtor.Name) + '</p>';
    var court = data.ArbitrationCourt || {}, manager = data.TemporaryManager || {}, venue = data.Venue || {};
    var sro = manager.SelfRregulatoryOrganization || {}, approved = manager.Approved || {};
    h += infoTable([
        ['Арбитражный суд', court.Name], ['Номер дела', court.Number], ['Арбитражный управляющий', manager.Name],
        ['Саморегулируемая организация', [sro.Name, sro.Address].join(' ').replace(/^\s+|\s+$/g, '')],
        ['Утвержден', approved.Number ? approved.Number + ' от ' + approved.Date : ''],
        ['Место составления', venue.Address], ['Дата составления', venue.Date || (data.Properties || {}).DateCompilation]
    ]);
    // A Word TOC field: the savers call TablesOfContents.Item(1).Update(), which fills it from the headings.
    h += '<p><b>Содержание</b></p><p class="MsoToc1"><!--[if supportFields]><span style="mso-element:field-begin"></span>' +
        ' TOC \\o &quot;1-2&quot; \\h \\z \\u <span style="mso-element:field-separator"></span><![endif]-->' +
        '<span style="mso-no-proof:yes">Обновите оглавление</span>' +
        '<!--[if supportFields]><span style="mso-element:field-end"></span><![endif]--></p>';

    h += '<h1>Общие сведения о должнике</h1>';
    var okveds = [];
    var okvedList = debtor.OKVED || [];
    for (var o = 0; o < okvedList.length; o++) okveds.push(okvedList[o].Code + ' ' + (okvedList[o].Description || ''));
    if (!okveds.length && debtor.CodesOfOKVED) okveds = debtor.CodesOfOKVED;
    h += infoTable([
        ['Наименование', debtor.Name], ['ИНН', debtor.INN], ['ОГРН', debtor.OGRN], ['ОКПО', debtor.OKPO],
        ['Адрес', debtor.Address], ['Регион', debtor.Region],
        ['Среднесписочная численность работников', debtor.NumberOfEmployees ? String(debtor.NumberOfEmployees) : ''],
        ['Виды деятельности (ОКВЭД)', okveds.join('\n')]
    ]);

    if (dates.length) {
        h += '<h1>Бухгалтерский баланс</h1><p>Единица измерения: ' + esc(units) + '</p>';
        h += '<h2>Актив</h2>' + periodTables('Показатель (код строки)', dates, formRows(lines.assets), maxBalance, deflection, 2);
        h += '<h2>Пассив</h2>' + periodTables('Показатель (код строки)', dates, formRows(lines.liabilities), maxBalance, deflection, 2);
        h += '<h1>Отчет о финансовых результатах</h1><p>Единица измерения: ' + esc(units) + '</p>' +
            periodTables('Показатель (код строки)', dates, formRows(lines.results), maxBalance, deflection, 2);
    }

    var params = data.PureParameters || {};
    function paramRow(key, name) {
        var values = [], labels = [], list = params[key].Values || [];
        for (var i = 0; i < list.length; i++) { labels.push(list[i].Date); values.push(list[i].Value); }
        return { name: name, values: values, labels: labels };
    }
    var indicatorRows = [], indicatorLabels = [];
    for (var n = 0; n < INDICATORS.length; n++) {
        if (!params[INDICATORS[n][0]]) continue;
        var row = paramRow(INDICATORS[n][0], INDICATORS[n][1]);
        indicatorRows.push(row);
        if (row.labels.length > indicatorLabels.length) indicatorLabels = row.labels;
    }
    if (indicatorRows.length) {
        h += '<h1>Показатели финансово-хозяйственной деятельности</h1><p>Единица измерения: ' + esc(units) + '</p>' +
            periodTables('Показатель', indicatorLabels, indicatorRows, maxIndicators, deflection, 2);
    }

    var ratioSummary = '';
    var ratioHtml = '';
    for (var r = 0; r < RATIOS.length; r++) {
        var key = RATIOS[r][0], name = RATIOS[r][1], formula = RATIOS[r][2];
        if (!params[key]) continue;
        if (formula.charAt(formula.length - 1) === '-') formula += simplified ? 's' : 'f';
        var ratio = paramRow(key, name);
        ratioHtml += '<h2>' + esc(name) + '</h2><p>' + img(formula) + '</p>' +
            periodTables('Показатель', ratio.labels, [ratio], maxIndicators, deflection, 2) +
            chart(name, ratio.labels, [{ name: name, values: ratio.values }]);
        if (params[key].Conclusion) {
            ratioHtml += '<p>' + params[key].Conclusion + '</p>';
            ratioSummary += '<p><b>' + esc(name) + '.</b> ' + params[key].Conclusion + '</p>';
        }
    }
    if (ratioHtml) h += '<h1>Коэффициенты, характеризующие платежеспособность и деятельность должника</h1>' + ratioHtml;

    // Break-even, or in its place the recovery (loss) of solvency ratio when the analysis says so.
    var recovery = data.RecoveryOrLossFactorSolvency;
    if (data.UseRecoveryOrLossFactorSolvency && recovery && recovery.Values && recovery.Values.length) {
        var title = recovery.IsFactorRecovery ? 'Коэффициент восстановления платежеспособности' : 'Коэффициент утраты платежеспособности';
        var rLabels = [], rValues = [];
        for (var q = 0; q < recovery.Values.length; q++) { rLabels.push(recovery.Values[q].Key); rValues.push(recovery.Values[q].Value); }
        h += '<h1>' + title + '</h1><p>' + img(recovery.IsFactorRecovery ? 'formula-kvp' : 'formula-kup') + '</p>' +
            periodTables('Показатель', rLabels, [{ name: title, values: rValues }], maxIndicators, false, 2) +
            chart(title, rLabels, [{ name: title, values: rValues }]) +
            '<p>Значение за последний период: ' + fmt(recovery.ValueForLastPeriod, 2) + '</p><p>' + (recovery.Conclusion || '') + '</p>';
    } else if (data.BreakEvenComposes) {
        var be = data.BreakEvenComposes;
        h += '<h1>Анализ безубыточности</h1>' + infoTable([
            ['Выручка, ' + units, be.Revenue], ['Переменные издержки, ' + units, be.VariableCosts],
            ['Постоянные издержки, ' + units, be.FixedCosts], ['Совокупные издержки, ' + units, be.Costs],
            ['Точка безубыточности, ' + units, be.BreakEven], ['Запас финансовой прочности', be.FactorOfSafety]
        ]) + '<p>' + img('formula-tbu') + '</p><p>' + img('formula-zpd') + '</p>';
        var revenue = be.RevenuePrediction || [], costs = be.CostsPrediction || [];
        if (revenue.length || costs.length) {
            var beLabels = [], revValues = [], costValues = [], longest = revenue.length > costs.length ? revenue : costs;
            for (var b = 0; b < longest.length; b++) {
                beLabels.push(fmtDate(longest[b].Key));
                revValues.push(revenue[b] ? revenue[b].Value : null);
                costValues.push(costs[b] ? costs[b].Value : null);
            }
            h += chart('Прогноз выручки и издержек', beLabels,
                [{ name: 'Выручка', values: revValues, width: 1 }, { name: 'Издержки', values: costValues, width: 3 }]);
        }
    }

    var deals = parseList(data.DealsJson);
    if (deals.length) {
        h += '<h1>Сделки должника</h1><table><tr><th>№</th><th>Контрагент</th><th>ИНН</th><th>Договор</th><th>Сумма</th><th>Подозрительная</th></tr>';
        for (var d = 0; d < deals.length; d++) {
            var party = deals[d].Контрагент || {}, contract = deals[d].Договор || {};
            h += '<tr><td>' + (d + 1) + '</td><td>' + esc(party.Наименование) + '</td><td>' + esc(party.Инн) + '</td><td>' +
                esc(['№ ' + (contract.Номер || ''), contract.Дата ? 'от ' + contract.Дата : '', contract.Предмет || ''].join(' ')) +
                '</td><td class="num">' + esc(contract.Сумма) + '</td><td>' + (deals[d].Подозрительная ? 'да' : 'нет') + '</td></tr>';
        }
        h += '</table>';
    }

    var estate = debtor.AmaItems || [];
    if (estate.length) {
        h += '<h1>Имущество должника</h1><table><tr><th>№</th><th>Наименование</th><th>Группа</th><th>Количество</th>' +
            '<th>Балансовая стоимость</th><th>Оценочная стоимость</th><th>В залоге</th><th>Исключено</th></tr>';
        for (var e = 0; e < estate.length; e++) {
            h += '<tr><td>' + (e + 1) + '</td><td>' + esc(estate[e].Name) + '</td><td>' + esc(estate[e].Gname) + '</td><td class="num">' +
                fmt(estate[e].Quantity, 0) + '</td><td class="num">' + fmt(estate[e].PriceBalance) + '</td><td class="num">' +
                fmt(estate[e].PriceEstimation) + '</td><td>' + (estate[e].Mortagee ? 'да' : 'нет') + '</td><td>' +
                (estate[e].Exclude ? 'да' : 'нет') + '</td></tr>';
        }
        h += '</table>';
    }

    var goals = data.Goals || {}, goalsHtml = '';
    for (var k = 0; k < GOALS.length; k++) {
        if (goals[GOALS[k][0]]) goalsHtml += '<h2>' + GOALS[k][1] + '</h2><p>' + esc(goals[GOALS[k][0]]) + '</p>';
    }
    h += '<h1>Выводы</h1>' + goalsHtml + '</body></html>';

    // The annotation: a short summary without a table of contents (the savers skip it for ANNOTATION).
    var annotation = '<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>Аннотация</title>' +
        '<style>' + STYLE + '</style></head><body><p class="title">Аннотация к финансовому анализу<br>' + esc(debtor.Name) + '</p>' +
        infoTable([['ИНН', debtor.INN], ['ОГРН', debtor.OGRN], ['Арбитражный суд', court.Name], ['Номер дела', court.Number],
            ['Арбитражный управляющий', manager.Name]]) + ratioSummary + goalsHtml + '</body></html>';

    return { main: h, annotation: annotation, charts: charts, name: debtor.Name || '' };
}

function run() {
    var status = document.getElementById('status');
    try {
        var report = buildReport(JSON.parse(ext.GetContentForMainReport()));
        ext.pushDiagrammArray(JSON.stringify(report.charts));
        ext.GenerateMainReport(report.main, 'Финансовый анализ ' + report.name, false);
        ext.GenerateMainReport(report.annotation, 'Аннотация ' + report.name, true);
        status.innerHTML = 'Отчет сформирован.';
    } catch (e) {
        status.innerHTML = 'Ошибка формирования отчета.';
        ext.TraceLog('index.doc.html: ' + (e.message || e));
    }
}

run();
